using System;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace FensaTix.Repository
{
    /// <summary>
    /// The room bookings of the RetailCam control panel.
    /// </summary>
    public class BookingSchedulesRepository : Repository<RetailCamControlPanelContext, BookingSchedules>
    {
        /// <summary>
        /// Stores the booking, with a new Id when it has none, and gives its Id.
        /// </summary>
        public Guid CreateAndReturnId(BookingSchedules bookingSchedules)
        {
            if (bookingSchedules.Id == Guid.Empty)
            {
                bookingSchedules.Id = Guid.NewGuid();
            }
            Create(bookingSchedules);
            return bookingSchedules.Id;
        }
    }
}
