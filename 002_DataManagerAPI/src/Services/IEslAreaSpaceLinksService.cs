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
    /// Repository contract for the links between electronic shelf labels and area spaces. Deletes
    /// are overloaded on a single entity or a list.
    /// </summary>
    public interface IEslAreaSpaceLinksService 
    {
        /// <summary>
        /// Get the object of EslAreaSpaceLinks
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        EslAreaSpaceLinks GetEslAreaSpaceLink(Expression<Func<EslAreaSpaceLinks, bool>> where);

        /// <summary>
        /// Get all objects of EslAreaSpaceLinks
        /// </summary>
        /// <returns></returns>
        IEnumerable<EslAreaSpaceLinks> GetAllEslAreaSpaceLinks();

        /// <summary>
        /// Get list of EslAreaSpaceLinks based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<EslAreaSpaceLinks> GetEslAreaSpaceLinks(Expression<Func<EslAreaSpaceLinks, bool>> where);

        /// <summary>
        /// Create EslAreaSpaceLinks
        /// </summary>
        /// <param name="model"></param>
        string CreateEslAreaSpaceLinks(EslAreaSpaceLinks model);

        /// <summary>
        /// Create list of EslAreaSpaceLinks
        /// </summary>
        /// <param name="model"></param>
        void CreateEslAreaSpaceLinksList(List<EslAreaSpaceLinks> model);

        /// <summary>
        /// Update EslAreaSpaceLinks
        /// </summary>
        /// <param name="model"></param>
        void UpdateEslAreaSpaceLinks(EslAreaSpaceLinks model);

        /// <summary>
        /// Update list od EslAreaSpaceLinks
        /// </summary>
        /// <param name="model"></param>
        void UpdateEslAreaSpaceLinksList(List<EslAreaSpaceLinks> model);

        /// <summary>
        /// Delete EslAreaSpaceLinks
        /// </summary>
        /// <param name="model"></param>
        void DeleteEslAreaSpaceLinks(EslAreaSpaceLinks model);

        /// <summary>
        /// Delete list of EslAreaSpaceLinks
        /// </summary>
        /// <param name="model"></param>
        void DeleteEslAreaSpaceLinks(List<EslAreaSpaceLinks> model);
    }
}
