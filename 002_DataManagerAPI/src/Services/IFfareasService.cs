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
    /// Repository contract for Ffareas. Reads take EF Core predicates, and deletes are overloaded
    /// on a single entity or a list.
    /// </summary>
    public interface IFfareasService 
    {
        /// <summary>
        /// Get the object of Ffareas
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        Ffareas GetFfarea(Expression<Func<Ffareas, bool>> where);

        /// <summary>
        /// Get all objects of Ffareas
        /// </summary>
        /// <returns></returns>
        IEnumerable<Ffareas> GetAllFfareas();

        /// <summary>
        /// Get list of Ffareas based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<Ffareas> GetFfareas(Expression<Func<Ffareas, bool>> where);

        /// <summary>
        /// Create Ffareas
        /// </summary>
        /// <param name="model"></param>
        string CreateFfareas(Ffareas model);

        /// <summary>
        /// Create list of Ffareas
        /// </summary>
        /// <param name="model"></param>
        void CreateFfareasList(List<Ffareas> model);

        /// <summary>
        /// Update Ffareas
        /// </summary>
        /// <param name="model"></param>
        void UpdateFfareas(Ffareas model);

        /// <summary>
        /// Update list od Ffareas
        /// </summary>
        /// <param name="model"></param>
        void UpdateFfareasList(List<Ffareas> model);

        /// <summary>
        /// Delete Ffareas
        /// </summary>
        /// <param name="model"></param>
        void DeleteFfareas(Ffareas model);

        /// <summary>
        /// Delete list of Ffareas
        /// </summary>
        /// <param name="model"></param>
        void DeleteFfareas(List<Ffareas> model);
    }
}
