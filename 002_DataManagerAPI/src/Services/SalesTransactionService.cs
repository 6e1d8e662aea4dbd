/*
 * Reads and writes SalesTransactions through a context this service creates itself, so its changes
 * are tracked and saved apart from contexts held elsewhere. Unlike the other services, updates
 * hand whole objects to the context instead of copying fields onto loaded rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Reads and writes SalesTransactions through one context; every create, update or delete saves at once.
    /// </summary>
    public class SalesTransactionService : ISalesTransactionService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public SalesTransactionService()
        {
            // A new context per service instance; nothing outside this class shares its tracked
            // changes.
            retailCamControlPanelContext = new RetailCamControlPanelContext();
        }

        public IEnumerable<SalesTransactions> GetAllSalesTransaction()
        {
            // Returns the set unloaded; each enumeration runs a new query.
            return retailCamControlPanelContext.SalesTransactions;
        }

        public IEnumerable<SalesTransactions> GetSalesTransaction(Expression<Func<SalesTransactions, bool>> where)
        {
            return retailCamControlPanelContext.SalesTransactions.Where(where);
        }

        public void CreateSalesTransaction(SalesTransactions model)
        {
            retailCamControlPanelContext.SalesTransactions.Add(model);
            retailCamControlPanelContext.SaveChanges();
        }

        public void BulkCreateSalesTransaction(List<SalesTransactions> model)
        {
            retailCamControlPanelContext.SalesTransactions.AddRange(model);
            retailCamControlPanelContext.SaveChanges();
        }

        public void BulkUpdateSalesTransaction(List<SalesTransactions> model)
        {
            // UpdateRange marks each given object as modified, so all its mapped columns are
            // written from the object as it stands.
            retailCamControlPanelContext.SalesTransactions.UpdateRange(model);
            retailCamControlPanelContext.SaveChanges();
        }

        public void DeleteFfserver(SalesTransactions model)
        {
            // Removes one transaction, found by the model's key, and saves.
            retailCamControlPanelContext.SalesTransactions.Remove(model);
            retailCamControlPanelContext.SaveChanges();
        }

        public void DeleteSalesTransaction(List<SalesTransactions> model)
        {
            retailCamControlPanelContext.SalesTransactions.RemoveRange(model);
            retailCamControlPanelContext.SaveChanges();
        }

        public SalesTransactions GetSalesTransactionById(long id)
        {
            // Returns null when no transaction has this Id.
            return retailCamControlPanelContext.SalesTransactions.FirstOrDefault(f => f.Id == id);
        }
    }
}
