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
    /// Repository contract for the links between locations and areas. Deletes are overloaded on a
    /// single entity or a list.
    /// </summary>
    public interface ILocationAreaLinksService 
    {
        /// <summary>
        /// Get the object of LocationAreaLinks
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        LocationAreaLinks GetLocationAreaLink(Expression<Func<LocationAreaLinks, bool>> where);

        /// <summary>
        /// Get all objects of LocationAreaLinks
        /// </summary>
        /// <returns></returns>
        IEnumerable<LocationAreaLinks> GetAllLocationAreaLinks();

        /// <summary>
        /// Get list of LocationAreaLinks based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<LocationAreaLinks> GetLocationAreaLinks(Expression<Func<LocationAreaLinks, bool>> where);

        /// <summary>
        /// Create LocationAreaLinks
        /// </summary>
        /// <param name="model"></param>
        string CreateLocationAreaLinks(LocationAreaLinks model);

        /// <summary>
        /// Create list of LocationAreaLinks
        /// </summary>
        /// <param name="model"></param>
        void CreateLocationAreaLinksList(List<LocationAreaLinks> model);

        /// <summary>
        /// Update LocationAreaLinks
        /// </summary>
        /// <param name="model"></param>
        void UpdateLocationAreaLinks(LocationAreaLinks model);

        /// <summary>
        /// Update list od LocationAreaLinks
        /// </summary>
        /// <param name="model"></param>
        void UpdateLocationAreaLinksList(List<LocationAreaLinks> model);

        /// <summary>
        /// Delete LocationAreaLinks
        /// </summary>
        /// <param name="model"></param>
        void DeleteLocationAreaLinks(LocationAreaLinks model);

        /// <summary>
        /// Delete list of LocationAreaLinks
        /// </summary>
        /// <param name="model"></param>
        void DeleteLocationAreaLinks(List<LocationAreaLinks> model);
    }
}
