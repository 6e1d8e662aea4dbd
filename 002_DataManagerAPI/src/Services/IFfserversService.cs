using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DataManagerAPI.Models;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Repository contract for Ffservers. There are no update methods, and single create returns
    /// nothing, unlike the other repositories, which return a string. The single delete is
    /// DeleteFfserver and the list delete is DeleteFfservers.
    /// </summary>
    public interface IFfserversService
    {
        /// <summary>
        /// Get the object of Ffservers
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        Ffservers GetFfserver(Expression<Func<Ffservers, bool>> where);

        /// <summary>
        /// Get all objects of Ffservers
        /// </summary>
        /// <returns></returns>
        IEnumerable<Ffservers> GetAllFfservers();

        /// <summary>
        /// Get list of Ffservers based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<Ffservers> GetFfservers(Expression<Func<Ffservers, bool>> where);

        /// <summary>
        /// Create Ffserver
        /// </summary>
        /// <param name="model"></param>
        void CreateFfserver(Ffservers model);

        /// <summary>
        /// Create list of Ffservers
        /// </summary>
        /// <param name="model"></param>
        void CreateFfserverList(List<Ffservers> model);
        
        /// <summary>
        /// Delete Ffserver
        /// </summary>
        /// <param name="model"></param>
        void DeleteFfserver(Ffservers model);

        /// <summary>
        /// Delete list of Ffservers
        /// </summary>
        /// <param name="model"></param>
        void DeleteFfservers(List<Ffservers> model);

        /// <summary>
        /// Get the object of Ffservers
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Ffservers GetFfserverById(Int64 id);


        /// <summary>
        /// Get the lite version object of Ffservers
        /// </summary>
        /// <returns></returns>
        List<Ffservers> GetFfserverLite();


    }
}
