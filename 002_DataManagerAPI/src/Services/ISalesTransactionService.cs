using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Models;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Repository contract for sales transactions, with bulk create and bulk update. The single
    /// delete is named DeleteFfserver but takes a SalesTransactions entity.
    /// </summary>
    public interface ISalesTransactionService
    {
        /// <summary>
        /// Get all objects of SalesTransaction
        /// </summary>
        /// <returns></returns>
        IEnumerable<SalesTransactions> GetAllSalesTransaction();

        //This wheres only applies to AreaId eg - "m.AreaId == x" and should only appplies to eg - "==","&&","||"
        //Don't allow this eg - ".Any(m => m.AreaId == x)"
        IEnumerable<SalesTransactions> GetSalesTransaction(Expression<Func<SalesTransactions, bool>> where);

        /// <summary>
        /// Create SalesTransaction
        /// </summary>
        /// <param name="model"></param>
        void CreateSalesTransaction(SalesTransactions model);

        /// <summary>
        /// Create list of SalesTransaction
        /// </summary>
        /// <param name="model"></param>
        void BulkCreateSalesTransaction(List<SalesTransactions> model);


        /// <summary>
        /// Update list of SalesTransaction
        /// </summary>
        /// <param name="model"></param>
        void BulkUpdateSalesTransaction(List<SalesTransactions> model);

        /// <summary>
        /// Delete SalesTransaction
        /// </summary>
        /// <param name="model"></param>
        void DeleteFfserver(SalesTransactions model);

        /// <summary>
        /// Delete list of SalesTransaction
        /// </summary>
        /// <param name="model"></param>
        void DeleteSalesTransaction(List<SalesTransactions> model);

        /// <summary>
        /// Get the object of SalesTransaction
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        SalesTransactions GetSalesTransactionById(Int64 id);

    }
}
