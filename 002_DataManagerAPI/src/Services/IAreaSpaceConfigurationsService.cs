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
    /// Repository contract for AreaSpaceConfigurations. Both delete overloads are named
    /// DeleteAreaSpaceConfigurations and are told apart only by taking either a single entity or a
    /// list.
    /// </summary>
    public interface IAreaSpaceConfigurationsService 
    {
        /// <summary>
        /// Get the object of AreaSpaceConfigurations
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        AreaSpaceConfigurations GetAreaSpaceConfiguration(Expression<Func<AreaSpaceConfigurations, bool>> where);

        /// <summary>
        /// Get all objects of AreaSpaceConfigurations
        /// </summary>
        /// <returns></returns>
        IEnumerable<AreaSpaceConfigurations> GetAllAreaSpaceConfigurations();

        /// <summary>
        /// Get list of AreaSpaceConfigurations based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<AreaSpaceConfigurations> GetAreaSpaceConfigurations(Expression<Func<AreaSpaceConfigurations, bool>> where);

        /// <summary>
        /// Create AreaSpaceConfigurations
        /// </summary>
        /// <param name="model"></param>
        string CreateAreaSpaceConfigurations(AreaSpaceConfigurations model);

        /// <summary>
        /// Create list of AreaSpaceConfigurations
        /// </summary>
        /// <param name="model"></param>
        void CreateAreaSpaceConfigurationsList(List<AreaSpaceConfigurations> model);

        /// <summary>
        /// Update AreaSpaceConfigurations
        /// </summary>
        /// <param name="model"></param>
        void UpdateAreaSpaceConfigurations(AreaSpaceConfigurations model);

        /// <summary>
        /// Update list od AreaSpaceConfigurations
        /// </summary>
        /// <param name="model"></param>
        void UpdateAreaSpaceConfigurationsList(List<AreaSpaceConfigurations> model);

        /// <summary>
        /// Delete AreaSpaceConfigurations
        /// </summary>
        /// <param name="model"></param>
        void DeleteAreaSpaceConfigurations(AreaSpaceConfigurations model);

        /// <summary>
        /// Delete list of AreaSpaceConfigurations
        /// </summary>
        /// <param name="model"></param>
        void DeleteAreaSpaceConfigurations(List<AreaSpaceConfigurations> model);
    }
}
