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
    /// Repository contract for Locations. Deletes are overloaded on a single entity or a list.
    /// </summary>
    public interface ILocationsService 
    {
        /// <summary>
        /// Get the object of Locations
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        Locations GetLocation(Expression<Func<Locations, bool>> where);

        /// <summary>
        /// Get all objects of Locations
        /// </summary>
        /// <returns></returns>
        IEnumerable<Locations> GetAllLocations();

        /// <summary>
        /// Get list of Locations based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<Locations> GetLocations(Expression<Func<Locations, bool>> where);

        /// <summary>
        /// Create Locations
        /// </summary>
        /// <param name="model"></param>
        string CreateLocations(Locations model);

        /// <summary>
        /// Create list of Locations
        /// </summary>
        /// <param name="model"></param>
        void CreateLocationsList(List<Locations> model);

        /// <summary>
        /// Update Locations
        /// </summary>
        /// <param name="model"></param>
        void UpdateLocations(Locations model);

        /// <summary>
        /// Update list od Locations
        /// </summary>
        /// <param name="model"></param>
        void UpdateLocationsList(List<Locations> model);

        /// <summary>
        /// Delete Locations
        /// </summary>
        /// <param name="model"></param>
        void DeleteLocations(Locations model);

        /// <summary>
        /// Delete list of Locations
        /// </summary>
        /// <param name="model"></param>
        void DeleteLocations(List<Locations> model);
    }
}
