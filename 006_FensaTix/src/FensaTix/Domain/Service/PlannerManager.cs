/*
 * Reads, writes and deletes staff shifts in StaffSchedules, where one table holds three kinds of
 * schedule told apart only by the ScheduleType number that each public method fixes. Every public
 * read goes through GetStaffSchedules or GetSiteSchedules, which filter by type, owner and an
 * optional overlap window, then map rows to the requested view model through ToVM. Writes and
 * deletes go through Upsert and Delete, which look up a row by Id and type together. Reads return
 * their lists typed as object, and the private helpers refuse any window or shift whose end is not
 * after its start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using VelbeMex.ViewModel;

namespace FensaTix.Domain.Service
{
    /// <summary>
    /// The staff schedules of the planner: the shifts worked (actual), the shifts changed by hand (modify) and the
    /// shifts the planner suggested, each kept in StaffSchedules under its ScheduleType.
    /// </summary>
    public class PlannerManager
    {
        /// <summary>
        /// These numbers are stored in each row's ScheduleType, so changing one would stop reads
        /// and lookups from finding rows already saved under the old number.
        /// </summary>
        private const int Actual = 1;
        private const int Modify = 2;
        private const int Suggested = 3;

        /// <summary>
        /// One repository per manager instance, shared by every method; the class keeps no other
        /// state.
        /// </summary>
        private readonly StaffSchedulesRepository _staffSchedulesRepository = new StaffSchedulesRepository();

        public object GetStaffActualScheduleByDate(long staffId, DateTime startTime, DateTime endTime)
        {
            // Returned as object, though the helper builds a List<ActualStaffScheduleVM>; callers
            // that need the list must cast it.
            return GetStaffSchedules<ActualStaffScheduleVM>(Actual, staffId, startTime, endTime);
        }

        public object GetStaffModifyScheduleByDate(long staffId, DateTime startTime, DateTime endTime)
        {
            return GetStaffSchedules<ModifyScheduleVM>(Modify, staffId, startTime, endTime);
        }

        public object GetStaffSuggestedScheduleByDate(long staffId, DateTime startTime, DateTime endTime)
        {
            return GetStaffSchedules<SuggestedScheduleVM>(Suggested, staffId, startTime, endTime);
        }

        public object GetSiteActualStaffScheduleList(long companyId, long siteId)
        {
            // Passing null for both bounds makes GetSiteSchedules skip the time filter and return
            // every actual shift of the site.
            return GetSiteSchedules<ActualStaffScheduleVM>(Actual, companyId, siteId, null, null);
        }

        public object GetSiteActualStaffScheduleListByDate(DateTime startTime, DateTime endTime, long companyId, long siteId)
        {
            return GetSiteSchedules<ActualStaffScheduleVM>(Actual, companyId, siteId, startTime, endTime);
        }

        public object GetSiteModifyScheduleList(long companyId, long siteId)
        {
            return GetSiteSchedules<ModifyScheduleVM>(Modify, companyId, siteId, null, null);
        }

        public object GetSiteModifyScheduleListByDate(DateTime startTime, DateTime endTime, long companyId, long siteId)
        {
            return GetSiteSchedules<ModifyScheduleVM>(Modify, companyId, siteId, startTime, endTime);
        }

        public object GetSiteSuggestedScheduleList(long companyId, long siteId)
        {
            return GetSiteSchedules<SuggestedScheduleVM>(Suggested, companyId, siteId, null, null);
        }

        public object GetSiteSuggestedScheduleListByDate(DateTime startTime, DateTime endTime, long companyId, long siteId)
        {
            return GetSiteSchedules<SuggestedScheduleVM>(Suggested, companyId, siteId, startTime, endTime);
        }

        public void UpsertActualStaffSchedule(ActualStaffScheduleVM actualStaffScheduleVM)
        {
            Upsert(Actual, actualStaffScheduleVM);
        }

        public void UpsertModifySchedule(ModifyScheduleVM modifyScheduleVM)
        {
            Upsert(Modify, modifyScheduleVM);
        }

        public void UpsertSuggestedSchedule(SuggestedScheduleVM suggestedScheduleVM)
        {
            Upsert(Suggested, suggestedScheduleVM);
        }

        public void DeleteActualStaffSchedule(long id)
        {
            Delete(Actual, id);
        }

        public void DeleteModifySchedule(long id)
        {
            Delete(Modify, id);
        }

        public void DeleteSuggestedSchedule(long id)
        {
            Delete(Suggested, id);
        }

        /// <summary>
        /// The staff member's shifts that overlap [startTime, endTime): a shift that only touches the range is left out.
        /// </summary>
        private List<T> GetStaffSchedules<T>(int scheduleType, long staffId, DateTime startTime, DateTime endTime) where T : StaffScheduleVM, new()
        {
            CheckRange(startTime, endTime);
            // Two intervals overlap when each starts before the other ends. For a window of 09:00
            // to 17:00, a shift of 16:00 to 18:00 passes (16:00 < 17:00 and 18:00 > 09:00). A
            // shift of 08:00 to 09:00 fails because its end is not after 09:00.
            return _staffSchedulesRepository.GetWhere(w => w.ScheduleType == scheduleType && w.StaffId == staffId && w.StartTime < endTime && w.EndTime > startTime)
                .OrderBy(o => o.StartTime).Select(ToVM<T>).ToList();
        }

        /// <summary>
        /// The site's shifts, all of them or those that overlap [startTime, endTime).
        /// </summary>
        private List<T> GetSiteSchedules<T>(int scheduleType, long companyId, long siteId, DateTime? startTime, DateTime? endTime) where T : StaffScheduleVM, new()
        {
            List<StaffSchedules> schedules;
            if (startTime.HasValue)
            {
                // Only startTime is tested: the public callers pass both bounds or neither, and
                // endTime.Value would throw InvalidOperationException if endTime were null.
                CheckRange(startTime.Value, endTime.Value);
                schedules = _staffSchedulesRepository.GetWhere(w => w.ScheduleType == scheduleType && w.CompanyId == companyId && w.SiteId == siteId
                    && w.StartTime < endTime.Value && w.EndTime > startTime.Value);
            }
            else
            {
                schedules = _staffSchedulesRepository.GetWhere(w => w.ScheduleType == scheduleType && w.CompanyId == companyId && w.SiteId == siteId);
            }
            // Sorts by start time, then by staff id, so shifts that start together come out in
            // staff order.
            return schedules.OrderBy(o => o.StartTime).ThenBy(o => o.StaffId).Select(ToVM<T>).ToList();
        }

        private static void CheckRange(DateTime startTime, DateTime endTime)
        {
            // An equal start and end counts as an empty range and is refused along with a reversed
            // one.
            if (endTime <= startTime)
            {
                throw new Exception("endTime must be later than startTime");
            }
        }

        /// <summary>
        /// Adds the shift (Id 0) or updates the shift of the Id among those of the same type.
        /// </summary>
        private void Upsert(int scheduleType, StaffScheduleVM vm)
        {
            if (vm == null)
            {
                throw new Exception("Payload cannot be null!");
            }
            // The same rule as CheckRange, applied to the shift itself, so a zero-length or
            // reversed shift is never stored.
            if (vm.EndTime <= vm.StartTime)
            {
                throw new Exception("EndTime must be later than StartTime");
            }
            // A new row is stamped with this manager's type. An existing row must match both Id
            // and type, so UpsertModifySchedule given the Id of an actual shift throws "Schedule
            // not found" instead of overwriting it.
            StaffSchedules schedule = vm.Id == 0
                ? new StaffSchedules { ScheduleType = scheduleType }
                : _staffSchedulesRepository.GetOne(w => w.Id == vm.Id && w.ScheduleType == scheduleType) ?? throw new Exception("Schedule not found");
            // Company, site and staff are overwritten from the payload, so an update can move a
            // shift to another site or staff member; ScheduleType is never taken from the payload.
            schedule.CompanyId = vm.CompanyId;
            schedule.SiteId = vm.SiteId;
            schedule.StaffId = vm.StaffId;
            schedule.StartTime = vm.StartTime;
            schedule.EndTime = vm.EndTime;
            schedule.BreakStartTime = vm.BreakStartTime;
            schedule.BreakEndTime = vm.BreakEndTime;
            schedule.Wage = vm.Wage;
            _staffSchedulesRepository.Upsert(schedule);
        }

        private void Delete(int scheduleType, long id)
        {
            // The lookup requires the type as well, so a delete for one schedule kind cannot
            // remove a row of another kind, and a missing row throws before the repository is
            // called.
            _staffSchedulesRepository.Delete(_staffSchedulesRepository.GetOne(w => w.Id == id && w.ScheduleType == scheduleType)
                ?? throw new Exception("Schedule not found"));
        }

        private static T ToVM<T>(StaffSchedules schedule) where T : StaffScheduleVM, new()
        {
            // Builds whichever view model the caller asked for, filling the fields of
            // StaffScheduleVM; the row's ScheduleType is not copied into it.
            return new T
            {
                Id = schedule.Id,
                CompanyId = schedule.CompanyId,
                SiteId = schedule.SiteId,
                StaffId = schedule.StaffId,
                StartTime = schedule.StartTime,
                EndTime = schedule.EndTime,
                BreakStartTime = schedule.BreakStartTime,
                BreakEndTime = schedule.BreakEndTime,
                Wage = schedule.Wage
            };
        }
    }
}
