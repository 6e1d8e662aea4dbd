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
    /// Standard repository contract for AreaSpaceAmenities. Reads take EF Core predicates, so those
    /// predicates must be translatable to SQL. Single creates return a string, while list creates
    /// return nothing.
    /// </summary>
    public interface IAreaSpaceAmenitiesService 
    {
        /// <summary>
        /// Get the object of AreaSpaceAmenities
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        AreaSpaceAmenities GetAreaSpaceAmenity(Expression<Func<AreaSpaceAmenities, bool>> where);

        /// <summary>
        /// Get all objects of AreaSpaceAmenities
        /// </summary>
        /// <returns></returns>
        IEnumerable<AreaSpaceAmenities> GetAllAreaSpaceAmenities();

        /// <summary>
        /// Get list of AreaSpaceAmenities based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<AreaSpaceAmenities> GetAreaSpaceAmenities(Expression<Func<AreaSpaceAmenities, bool>> where);

        /// <summary>
        /// Create AreaSpaceAmenities
        /// </summary>
        /// <param name="model"></param>
        string CreateAreaSpaceAmenities(AreaSpaceAmenities model);

        /// <summary>
        /// Create list of AreaSpaceAmenities
        /// </summary>
        /// <param name="model"></param>
        void CreateAreaSpaceAmenitiesList(List<AreaSpaceAmenities> model);

        /// <summary>
        /// Update AreaSpaceAmenities
        /// </summary>
        /// <param name="model"></param>
        void UpdateAreaSpaceAmenities(AreaSpaceAmenities model);

        /// <summary>
        /// Update list od AreaSpaceAmenities
        /// </summary>
        /// <param name="model"></param>
        void UpdateAreaSpaceAmenitiesList(List<AreaSpaceAmenities> model);

        /// <summary>
        /// Delete AreaSpaceAmenities
        /// </summary>
        /// <param name="model"></param>
        void DeleteAreaSpaceAmenities(AreaSpaceAmenities model);

        /// <summary>
        /// Delete list of AreaSpaceAmenities
        /// </summary>
        /// <param name="model"></param>
        void DeleteAreaSpaceAmenitiesList(List<AreaSpaceAmenities> model);
    }
}
