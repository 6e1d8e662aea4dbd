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
    /// Repository contract for BookingSchedules, the table that the ESL and workspace booking
    /// services read and write.
    /// </summary>
    public interface IBookingSchedulesService 
    {
        /// <summary>
        /// Get the object of BookingSchedules
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        BookingSchedules GetBookingSchedule(Expression<Func<BookingSchedules, bool>> where);

        /// <summary>
        /// Get all objects of BookingSchedules
        /// </summary>
        /// <returns></returns>
        IEnumerable<BookingSchedules> GetAllBookingSchedules();

        /// <summary>
        /// Get list of BookingSchedules based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<BookingSchedules> GetBookingSchedules(Expression<Func<BookingSchedules, bool>> where);

        /// <summary>
        /// Create BookingSchedules
        /// </summary>
        /// <param name="model"></param>
        string CreateBookingSchedules(BookingSchedules model);

        /// <summary>
        /// Create list of BookingSchedules
        /// </summary>
        /// <param name="model"></param>
        void CreateBookingSchedulesList(List<BookingSchedules> model);

        /// <summary>
        /// Update BookingSchedules
        /// </summary>
        /// <param name="model"></param>
        void UpdateBookingSchedules(BookingSchedules model);

        /// <summary>
        /// Update list od BookingSchedules
        /// </summary>
        /// <param name="model"></param>
        void UpdateBookingSchedulesList(List<BookingSchedules> model);

        /// <summary>
        /// Delete BookingSchedules
        /// </summary>
        /// <param name="model"></param>
        void DeleteBookingSchedules(BookingSchedules model);

        /// <summary>
        /// Delete list of BookingSchedules
        /// </summary>
        /// <param name="model"></param>
        void DeleteBookingSchedules(List<BookingSchedules> model);
    }
}
