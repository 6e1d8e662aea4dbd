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
    /// Repository contract for AreaSpaceImages. As with the configurations service, delete is
    /// overloaded on a single entity or a list, not on a separate List-suffixed name.
    /// </summary>
    public interface IAreaSpaceImagesService 
    {
        /// <summary>
        /// Get the object of AreaSpaceImages
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        AreaSpaceImages GetAreaSpaceImage(Expression<Func<AreaSpaceImages, bool>> where);

        /// <summary>
        /// Get all objects of AreaSpaceImages
        /// </summary>
        /// <returns></returns>
        IEnumerable<AreaSpaceImages> GetAllAreaSpaceImages();

        /// <summary>
        /// Get list of AreaSpaceImages based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<AreaSpaceImages> GetAreaSpaceImages(Expression<Func<AreaSpaceImages, bool>> where);

        /// <summary>
        /// Create AreaSpaceImages
        /// </summary>
        /// <param name="model"></param>
        string CreateAreaSpaceImages(AreaSpaceImages model);

        /// <summary>
        /// Create list of AreaSpaceImages
        /// </summary>
        /// <param name="model"></param>
        void CreateAreaSpaceImagesList(List<AreaSpaceImages> model);

        /// <summary>
        /// Update AreaSpaceImages
        /// </summary>
        /// <param name="model"></param>
        void UpdateAreaSpaceImages(AreaSpaceImages model);

        /// <summary>
        /// Update list od AreaSpaceImages
        /// </summary>
        /// <param name="model"></param>
        void UpdateAreaSpaceImagesList(List<AreaSpaceImages> model);

        /// <summary>
        /// Delete AreaSpaceImages
        /// </summary>
        /// <param name="model"></param>
        void DeleteAreaSpaceImages(AreaSpaceImages model);

        /// <summary>
        /// Delete list of AreaSpaceImages
        /// </summary>
        /// <param name="model"></param>
        void DeleteAreaSpaceImages(List<AreaSpaceImages> model);
    }
}
