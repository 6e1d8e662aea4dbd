/*
 * Reads and writes BookingSchedules rows through one RetailCamControlPanelContext kept for the
 * life of the service. The create, update and delete methods each come in single-row and list
 * forms, and each ends with SaveBookingSchedules, so every change is committed at once. Queries
 * take a LINQ predicate and return either the first match or a filtered sequence over the
 * context's set. BookRoomConfigModuleService builds a booking from a room request and stores it
 * through a separate repository. Then, for each shelf label linked to the booked area, it draws a
 * bitmap of the booking and hands it to the label controller to sync, reporting any failure in the
 * returned ApiResponse instead of throwing.
 */
using System;
using FensaTix.Repository;
using DataManagerAPI.Controllers;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.EnumItem;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;


namespace DataManagerAPI.Services
{
    public class BookingSchedulesService : IBookingSchedulesService
    {
        /// <summary>
        /// The context every method reads and saves through; because the same instance tracks the
        /// entities its queries return, editing those objects and then calling SaveBookingSchedules
        /// is how updates reach the database.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext();
        public BookingSchedulesService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = new RetailCamControlPanelContext();
        }

        // get single Bookingschedules
        public BookingSchedules GetBookingSchedule(Expression<Func<BookingSchedules, bool>> where)
        {
            // Returns the first row matching the predicate, or null when none does; the predicate
            // is an expression tree so the query provider can translate it instead of filtering in
            // memory.
            return retailCamControlPanelContext.BookingSchedules.Where(where).FirstOrDefault();
        }

        //get single bookingschedules by id
        public BookingSchedules GetBookingSchedulesById(Guid id)
        {
            return retailCamControlPanelContext.BookingSchedules.Where(s => s.Id == id).FirstOrDefault();
        }

        // get all bookingSchedules
        public IEnumerable<BookingSchedules> GetAllBookingSchedules()
        {
            // Returns the set itself with no filter; nothing is read until the caller enumerates
            // it, so results reflect the database at that moment.
            return retailCamControlPanelContext.BookingSchedules;
        }

        // get bookingSchedules
        public IEnumerable<BookingSchedules> GetBookingSchedules(Expression<Func<BookingSchedules, bool>> where)
        {
            // The filtered query is deferred like the set above; callers such as the update
            // methods materialise it with FirstOrDefault or ToList.
            return retailCamControlPanelContext.BookingSchedules.Where(where);
        }

        //create  bookingSchedules
        public string CreateBookingSchedules(BookingSchedules model)
        {
            // Add only marks the entity for insertion and the save that follows writes it; the
            // returned text never varies, so a failed save surfaces as an exception rather than a
            // different string.
            retailCamControlPanelContext.BookingSchedules.Add(model);
            SaveBookingSchedules();
            return "Success";
        }

        //create  bookingSchedules
        public void CreateBookingSchedulesList(List<BookingSchedules> model)
        {
            retailCamControlPanelContext.BookingSchedules.AddRange(model);
            SaveBookingSchedules();
        }

        //update bookingSchedules
        public void UpdateBookingSchedules(BookingSchedules model)
        {
            // Loads the stored row with the same Id and uses the passed model only as a source of
            // values, so the model need not be tracked. If no row matches, nothing is copied but
            // the save still runs and commits whatever else the context is tracking. Fields not
            // listed, such as BookingStartDateTimeUtc, BookingId and BookingStatus, keep their
            // stored values.
            BookingSchedules PutModel = GetBookingSchedules(s => model.Id == s.Id).FirstOrDefault();
            if (PutModel != null)
            {
                PutModel.AreaId = model.AreaId;
                PutModel.SiteId = model.SiteId;
                PutModel.BookingTitle = model.BookingTitle;
                PutModel.BookingDuration = model.BookingDuration;
                PutModel.BookingStartDateTime = model.BookingStartDateTime;
                PutModel.BookingTypeEnum = model.BookingTypeEnum;
                PutModel.LocationId = model.LocationId;
                PutModel.IsPushedToEsl = model.IsPushedToEsl;
                PutModel.UserId = model.UserId;
                PutModel.AreaId = model.AreaId;
            }
            SaveBookingSchedules();
        }

        //update bookingSchedules
        public void UpdateBookingSchedulesList(List<BookingSchedules> model)
        {
            // Ids are collected first so all matching stored rows can be fetched in one query
            // through Contains; input entries whose Id has no stored row are silently ignored.
            List<Guid> getModelIds = model.Select(s => s.Id).ToList();
            List<BookingSchedules> ModelUpdateList = GetBookingSchedules(s => getModelIds.Contains(s.Id)).ToList();
            // Each stored row scans the whole input list, so work grows with the product of the
            // two counts; if the input repeats an Id, the last matching entry's values are the
            // ones that remain.
            ModelUpdateList.ForEach(s =>
            {
                model.ForEach(a =>
                {
                    if (a.Id == s.Id)
                    {
                        s.SiteId = a.SiteId;
                        s.BookingTitle = a.BookingTitle;
                        s.BookingDuration = a.BookingDuration;
                        s.BookingStartDateTime = a.BookingStartDateTime;
                        s.BookingTypeEnum = a.BookingTypeEnum;
                        s.LocationId = a.LocationId;
                        s.IsPushedToEsl = a.IsPushedToEsl;
                        s.UserId = a.UserId;
                        s.AreaId = a.AreaId;
                    }
                });
            });
            // One save after all edits, so the batch is committed together.
            SaveBookingSchedules();
        }

        //delete bookingSchedules
        public void DeleteBookingSchedules(BookingSchedules model)
        {
            retailCamControlPanelContext.BookingSchedules.Remove(model);
            SaveBookingSchedules();
        }

        //delete bookingSchedules
        public void DeleteBookingSchedules(List<BookingSchedules> model)
        {
            // RemoveRange marks every given entity for deletion; nothing is deleted until the
            // following save runs.
            retailCamControlPanelContext.BookingSchedules.RemoveRange(model);
            SaveBookingSchedules();
        }



        //Check Room Booking
        public static bool CheckRoomBooking(long BookingId)
        {
            var result = true;

            try
            {
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }




        //save bookingSchedules
        public void SaveBookingSchedules()
        {
            // Commits every pending insert, update and delete tracked by the shared context, not
            // only the change made by the method that called it.
            retailCamControlPanelContext.SaveChanges();
        }
        public ApiResponse BookRoomConfigModuleService(BookRoomConfigModuleVM bookRoomConfigModuleVM)
        {
            var result = new ApiResponse();
            try
            {
                // These repositories are created for each call and are separate from the shared
                // context; the booking is written through the repository, while the label lookups
                // below read through the context.
                var bookingSchedulesRepository = new BookingSchedulesRepository();
                var ffAreaRepository = new FfAreaRepository();
                var user = new FensaTix.Repository.UsersRepository();

                // The area is matched by comparing its AreaCode with the request's AreaName; if
                // nothing matches, area is null, reading BranchId below throws, and the catch
                // turns that into a 500 response.
                var area = ffAreaRepository.GetWhere(x => x.AreaCode == bookRoomConfigModuleVM.AreaName).FirstOrDefault();
                // Duration is end minus start; for example 09:00 to 10:30 gives 90 minutes, stored
                // as an int by truncating TotalMinutes, and an end before the start gives a
                // negative value.
                var duration = bookRoomConfigModuleVM.EndTime - bookRoomConfigModuleVM.StartTime;

                DataManagerAPI.Databases.RetailCamControlPanel.BookingSchedules bookingSchedule = new DataManagerAPI.Databases.RetailCamControlPanel.BookingSchedules();
                bookingSchedule.SiteId = area.BranchId;
                bookingSchedule.BookingTitle = bookRoomConfigModuleVM.Subject;
                bookingSchedule.BookingStartDateTime = bookRoomConfigModuleVM.StartTime;
                // The UTC column receives the request's start time unchanged, the same value as
                // the local column above.
                bookingSchedule.BookingStartDateTimeUtc = bookRoomConfigModuleVM.StartTime;
                bookingSchedule.BookingDuration = (int)duration.TotalMinutes;
                bookingSchedule.BookingTypeEnum = 2;
                bookingSchedule.LocationId = 9;
                bookingSchedule.AreaId = area.Id;
                bookingSchedule.IsPushedToEsl = true;
                bookingSchedule.UserId = 0;
                bookingSchedule.DagRunIds = null;
                bookingSchedule.BookingId = Helpers.Utility.GetAvailableNumber(5, 1);
                bookingSchedule.BookingStatus = 1;

                // The booking is stored before any label is touched, so a failure inside the loop
                // below leaves the booking saved while the response reports status 500.
                var bookingId = bookingSchedulesRepository.CreateAndReturnId(bookingSchedule);

                // Every label linked to the area is refreshed; with no links the loop does nothing
                // and the response keeps its default values.
                var eslAreaSpaceLinks = retailCamControlPanelContext.EslAreaSpaceLinks.Where(x => x.AreaId == area.Id).ToList();

                foreach (var item in eslAreaSpaceLinks)
                {
                    // If a link points to an EslId with no EslTags row, eslTags is null, the
                    // property reads below throw, and the remaining labels are skipped.
                    var eslTags = retailCamControlPanelContext.EslTags.Where(x => x.Id == item.EslId).FirstOrDefault();

                    // The label shows the status Booked, the start time in its default string
                    // form, the booking user's name and the area name; the QR detail is left
                    // empty.
                    RoomBookingDetails roomBookingDetails = new DataManagerAPI.ViewModels.RoomBookingDetails
                    {
                        Status = WorkspaceBookingStatus.Booked.ToString(),
                        StartEndTime = bookRoomConfigModuleVM.StartTime.ToString(),
                        BookedBy = bookRoomConfigModuleVM.UserName,
                        AreaName = bookRoomConfigModuleVM.AreaName
                    };

                    EslImagePayload eslImagePayload = new EslImagePayload
                    {
                        BookingDetails = roomBookingDetails,
                        QrDetails = ""
                    };

                    var drawingEslImagePayload = eslImagePayload;

                    ElectronicShelfLabelController electronicShelfLabelController = new ElectronicShelfLabelController();

                    EslPayload pushModel = new EslPayload
                    {
                        EslSerial = eslTags.Serial,
                        UsageId = eslTags.ProductId.ToString(),
                        DrawingEslImagePayload = drawingEslImagePayload
                    };

                    // The payload is rendered to a bitmap whose Data is turned into a string for
                    // the sync request; one sync call is made per label, each carrying a one-item
                    // list with the label serial and its counter serial.
                    var bitmap = electronicShelfLabelController.DrawEslBitmapImage(pushModel);

                    var getListToPush = new List<EslSyncPayload>();
                    getListToPush.Add(new EslSyncPayload
                    {
                        EslSerial = eslTags.Serial,
                        FfcSerial = eslTags.CounterSerial,
                        BitmapPayload = bitmap.Data.ToString()
                    });
                    var toBeSyncedResponse = electronicShelfLabelController.SyncEslBitmapImageModule(getListToPush);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the area lookup, the save, drawing or syncing ends up here:
                // status becomes 500 and the exception details go into Error.
                result.Status = 500;
                result.Error = ex.GetExceptionDetails();
            }
            return result;
        }
    }
}
