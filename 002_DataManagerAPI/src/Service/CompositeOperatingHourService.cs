/*
 * Reads and replaces a company's branch operating hours through one database context. The read
 * path returns the weekly hours and the special hours dated today or later. The write path checks
 * the caller and the branch ids, turns payload rows into working records and fills in days the
 * payload leaves out from stored rows. It then rejects overnight hours that run into the next
 * day's opening, merges overlapping ranges within a day, and swaps the stored weekly rows. Finally
 * it archives them, appends special hours and rewrites each branch's compact hour string before a
 * single Save call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Helpers;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Each public operation decrypts the access token first and limits its queries to the token's
    /// company and that company's non-deleted branches. Errors come back as a MethodResponse with
    /// IsSuccess false and a message; the methods do not throw them.
    /// </summary>
    public class CompositeOperatingHourService : ICompositeOperatingHourService
    {
        /// <summary>
        /// Created in the constructor and used by both operations. Changes queued by
        /// SetBranchOperatingHour stay pending in it until Save runs.
        /// </summary>
        private RetailCamControlPanelContext _rccpContext;

        public CompositeOperatingHourService()
        {
            _rccpContext = new RetailCamControlPanelContext();
        }

        /// <summary>
        /// Commits every change the context has queued in one SaveChanges call.
        /// SetBranchOperatingHour calls it only after all removals, additions and updates are
        /// staged, so they are written together.
        /// </summary>
        public void Save()
        {
            _rccpContext.SaveChanges();
        }

        /// <summary>
        /// Builds a BulkUpdateBranchOperatingHourAPIPayload holding the company's weekly hours and
        /// its special hours from today (UTC) onward, each tagged with branch name and code. If the
        /// company has no non-deleted branches, Response.Data is left unset and no message is
        /// added.
        /// </summary>
        public MethodResponse GetBranchOperatingHour(string AToken)
        {
            MethodResponse Response = new MethodResponse();

            BulkUpdateBranchOperatingHourAPIPayload VM = new BulkUpdateBranchOperatingHourAPIPayload();

            try
            {
                // A null-or-empty result here means the token could not be used, and the method
                // answers "Invalid token".
                AccessToken AT = Utility.DecryptAToken(AToken);

                if (!AT.IsNullOrEmpty())
                {
                    long companyId = AT.CompanyID;

                    // Only non-deleted branches of the token's company are loaded. Their ids scope
                    // both hour queries below, so other companies' rows never reach the response.
                    var ThisCompBranchList = _rccpContext.Ffbranches
                        .Where(w => w.CompanyId == companyId && w.IsDeleted == false)
                        .ToList();

                    if (!ThisCompBranchList.IsNullOrEmpty() && ThisCompBranchList.Count() > 0)
                    {
                        var ThisCompBranchIdList = ThisCompBranchList.Select(s => s.Id).ToList();

                        // Weekly rows are sorted by branch and then by Day, so each branch's week
                        // comes out in day order.
                        var BranchOperatingHourDbList = _rccpContext.FfbranchOperatingHours
                            .Where(w => ThisCompBranchIdList.Contains(w.BranchId))
                            .OrderBy(o => o.BranchId).ThenBy(o => o.Day)
                            .ToList();

                        // Special hours dated before today's UTC date are left out. For example,
                        // on a UTC date of the 10th, a row dated the 9th is skipped and one dated
                        // the 10th is kept.
                        var BranchSpecialOperatingHourDbList = _rccpContext.FfbranchSpecialOperatingHours
                            .Where(w => ThisCompBranchIdList.Contains(w.BranchId) && w.Date >= DateTime.UtcNow.Date)
                            .OrderBy(o => o.BranchId).ThenBy(o => o.Date).ThenBy(o => o.StartTime)
                            .ToList();

                        // The mapper configuration is built on every call. BranchName and
                        // BranchCode are looked up in the loaded branch list by BranchId, and fall
                        // back to null if no matching branch is found.
                        var BranchOperatingHourMapperConfig = new MapperConfiguration(cfg =>
                        {
                            cfg.CreateMap<FfbranchOperatingHours, BranchOperatingHourExternal>()
                            .ForMember(d => d.BranchName, o => o.MapFrom(s => !ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().IsNullOrEmpty() ? ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().BranchName : null))
                            .ForMember(d => d.BranchCode, o => o.MapFrom(s => !ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().IsNullOrEmpty() ? ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().BranchCode : null))
                            ;
                        });

                        var BranchOperatingHourMapper = BranchOperatingHourMapperConfig.CreateMapper();

                        var BranchSpecialOperatingHourMapperConfig = new MapperConfiguration(cfg =>
                        {
                            cfg.CreateMap<FfbranchSpecialOperatingHours, BranchSpecialOperatingHourExternal>()
                            .ForMember(d => d.BranchName, o => o.MapFrom(s => !ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().IsNullOrEmpty() ? ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().BranchName : null))
                            .ForMember(d => d.BranchCode, o => o.MapFrom(s => !ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().IsNullOrEmpty() ? ThisCompBranchList.Where(w => w.Id == s.BranchId).FirstOrDefault().BranchCode : null))
                            ;
                        });

                        var BranchSpecialOperatingHourMapper = BranchSpecialOperatingHourMapperConfig.CreateMapper();

                        // AutoMapper copies the same-named fields. Only BranchName and BranchCode
                        // come from the custom lookups set up above.
                        VM.BranchOperatingHour = BranchOperatingHourMapper.Map<List<FfbranchOperatingHours>, List<BranchOperatingHourExternal>>(BranchOperatingHourDbList);
                        VM.BranchSpecialOperatingHour = BranchSpecialOperatingHourMapper.Map<List<FfbranchSpecialOperatingHours>, List<BranchSpecialOperatingHourExternal>>(BranchSpecialOperatingHourDbList);

                        Response.Data = VM;
                    }
                    else
                    {

                    }
                }
                else
                {
                    Response.IsSuccess = false;
                    Response.Message = "Invalid token";
                }
            }
            catch (Exception)
            {
                // Any exception, whether in token decryption, a query or the mapping, is turned
                // into this generic message, and Data stays unset.
                Response.IsSuccess = false;
                Response.Message = "Internal server error";
            }

            return Response;
        }

        /// <summary>
        /// Replaces the weekly hours of every branch named in Payload.BranchOperatingHour and adds
        /// Payload.BranchSpecialOperatingHour as new special rows. The caller must be an admin, and
        /// every branch id must belong to the token's company. Both payload lists are read with
        /// Select, so a null list throws and ends in "Internal server error".
        /// </summary>
        public MethodResponse SetBranchOperatingHour(string AToken, BulkUpdateBranchOperatingHourAPIPayload Payload)
        {
            MethodResponse Response = new MethodResponse();

            try
            {
                AccessToken AT = Utility.DecryptAToken(AToken);

                if (!AT.IsNullOrEmpty())
                {

                    long companyId = AT.CompanyID;

                    var ThisCompBranchList = _rccpContext.Ffbranches
                        .Where(w => w.CompanyId == companyId && w.IsDeleted == false)
                        .ToList();
                    // These ids form the allow-list for the foreign-branch check below.
                    var ThisCompBranchIdList = ThisCompBranchList.Select(s => s.Id).ToList();


                    // These are the branches whose stored weekly rows are deleted and rewritten
                    // later. Branches that appear only in the special list keep their weekly rows.
                    List<long> PayloadOperatingHourOnlyBranchId = Payload.BranchOperatingHour.Select(s => s.BranchId).Distinct().ToList();

                    // Ids from both lists are merged and de-duplicated, so one check covers weekly
                    // and special rows alike.
                    var payloadBranchId = Payload.BranchOperatingHour.Select(s => s.BranchId).Distinct().ToList();
                    payloadBranchId.AddRange(Payload.BranchSpecialOperatingHour.Select(s => s.BranchId).Distinct().ToList());
                    payloadBranchId = payloadBranchId.Distinct().ToList();

                    // These are ids that are not among the company's non-deleted branches. A
                    // deleted branch of the same company also lands here.
                    var foreignBranchId = payloadBranchId.Where(w => !ThisCompBranchIdList.Contains(w)).ToList();

                    // The role check ignores case: "Admin" or "ADMIN" also pass.
                    if (AT.Role.ToLower() != "admin")
                    {
                        Response.IsSuccess = false;
                        Response.Message = "Only admin allowed to update branch operating hour";
                        Response.Data = null;

                        return Response;
                    }
                    else if (!foreignBranchId.IsNullOrEmpty() && foreignBranchId.Count() > 0)
                    {
                        Response.IsSuccess = false;
                        Response.Message = "Branch Id invalid";
                        // The rejected ids are returned as Data, so the caller can see which
                        // branches failed.
                        Response.Data = foreignBranchId;

                        return Response;
                    }
                    else
                    {
                        var bulkPayloadMapperConfig = new MapperConfiguration(cfg =>
                        {
                            cfg.CreateMap<BranchOperatingHourExternal, BulkBranchOperatingHour>();
                        });
                        var bulkPayloadMapper = bulkPayloadMapperConfig.CreateMapper();
                        // This is a working copy of the weekly rows. Validation and merging below
                        // change these objects, never the payload.
                        var BulkPayload = bulkPayloadMapper.Map<List<BranchOperatingHourExternal>, List<BulkBranchOperatingHour>>(Payload.BranchOperatingHour);
                        List<BulkBranchOperatingHour> NewOperatingHourList = new List<BulkBranchOperatingHour>();

                        // An empty error string means no problem found so far. Every later stage
                        // checks it and stops at the first message set.
                        string error = "";
                        // Holds the validity of the last item processed. If the weekly list is
                        // empty it stays false, and the method ends in the failure branch with an
                        // empty message.
                        bool isValid = false;

                        foreach (var item in BulkPayload)
                        {
                            BulkBranchOperatingHour itemPayload = new BulkBranchOperatingHour();
                            // Placeholder times for a day off: 00:00 to 23:59 on 1900-01-01.
                            DateTime startTime = new DateTime(1900, 1, 1, 0, 0, 0);
                            DateTime endTime = new DateTime(1900, 1, 1, 23, 59, 00);
                            bool IsDayOff;
                            DateTime reqStartTime;
                            DateTime reqEndTime;
                            int reqDay;
                            // Only a value converting to 1 counts as a day off. For example, 0 or
                            // 2 both mean the branch is open.
                            IsDayOff = Convert.ToInt32(item.IsDayOff) == 1 ? true : false;
                            reqStartTime = Convert.ToDateTime(item.StartTime);
                            reqEndTime = Convert.ToDateTime(item.EndTime);
                            reqDay = Convert.ToInt32(item.Day);

                            // Days are numbered 0 to 6. The first day outside that range stops the
                            // loop, and its message is the one returned.
                            if (reqDay > 6 || reqDay < 0)
                            {
                                error = "BranchCode : " + item.BranchCode + " (BranchId : " + item.BranchId + ") is having invalid Day : " + reqDay + " . Please insert days in range of 0 to 6. ";
                                break;
                            }

                            itemPayload.BranchId = item.BranchId;
                            itemPayload.BranchCode = item.BranchCode;
                            itemPayload.CompanyID = item.CompanyID;
                            itemPayload.Day = reqDay;

                            if (!IsDayOff)
                            {
                                // Utility.IsNormalTimeOrOvernight sets the item's times and
                                // IsValid flag. The IsOvernight flag read in the checks below is
                                // only set through this path; day-off rows never go through it.
                                itemPayload = Utility.IsNormalTimeOrOvernight(reqStartTime, reqEndTime, itemPayload);
                                isValid = itemPayload.IsValid;

                                if (isValid)
                                {
                                    itemPayload.IsDayOff = false;
                                }
                                else
                                {
                                    isValid = itemPayload.IsValid;
                                    error = "BranchCode : " + item.BranchCode + " (BranchId : " + item.BranchId + ") is having invalid Day : " + reqDay + " Operating date time";
                                    // The first invalid time range stops the loop. Later items are
                                    // never checked.
                                    break;
                                }
                            }
                            else
                            {
                                itemPayload.IsValid = true;
                                itemPayload.StartTime = startTime;
                                itemPayload.EndTime = endTime;
                                itemPayload.IsDayOff = true;
                                isValid = true;
                            }

                            NewOperatingHourList.Add(itemPayload);
                        }

                        int loop = 0;
                        // Holds one entry per working record, not per branch. A branch with three
                        // records is therefore walked through three times by the loop below.
                        var getAllBranchId = NewOperatingHourList.Select(s => s.BranchId).ToList();
                        // Loads the stored weekly rows of the payload's branches once. It is used
                        // to fill in days that the payload leaves out for a branch.
                        var allDbBh = _rccpContext.FfbranchOperatingHours.Where(w => getAllBranchId.Contains(w.BranchId))
                            .Select(s => new FFBranchOperatingHourViewModel
                            {
                                ID = s.Id,
                                StartTime = s.StartTime,
                                EndTime = s.EndTime,
                                Day = s.Day,
                                BranchId = s.BranchId,
                                StringStartTime = s.StartTime.ToString("HH:mm"),
                                StringEndTime = s.EndTime.ToString("HH:mm"),
                                hasSetOptHour = true,
                                isDayOff = s.IsDayOff
                            }).ToList();

                        foreach (var branchid in getAllBranchId)
                        {
                            if (error == "")
                            {
                                loop = 0; //base on total Days
                                // Walks days 0 to 6 for one branch. Each pass compares the current
                                // day with the next day, and on day 6 with day 0.
                                while (loop < 7)
                                {
                                    if (error == "")
                                    {
                                        var dbBh = allDbBh.Where(s => s.Day == loop && s.BranchId == branchid).ToList();
                                        // On day 6 this looks for day 7, which never exists, so
                                        // the day-6 to day-0 case is handled separately below.
                                        var dbBh2 = allDbBh.Where(s => s.Day == loop + 1 && s.BranchId == branchid).ToList();
                                        var getSortByTime = NewOperatingHourList.FindAll(x => x.Day == loop & x.BranchId == branchid).OrderBy(s => s.StartTime).ToList(); //find all by day by signle branch
                                        var InCurrentCompany = ThisCompBranchList.Where(s => branchid == s.Id).ToList();
                                        var getSortByTime2 = NewOperatingHourList.Where(s => s.Day == loop + 1 & s.BranchId == branchid).OrderBy(s => s.StartTime).ToList(); //find all by day by signle branch

                                        // If the payload has nothing for this day but the database
                                        // does, the stored rows are copied into the working list.
                                        // That way they take part in the checks and are written
                                        // back when the branch's rows are replaced, so a day the
                                        // payload leaves out keeps its stored hours.
                                        if (getSortByTime.Count == 0 && dbBh.Count() > 0)
                                        {
                                            var magic = dbBh.Select(s => new BulkBranchOperatingHour
                                            {
                                                BranchId = s.BranchId,
                                                IsDayOff = s.isDayOff,
                                                StartTime = s.StartTime,
                                                EndTime = s.EndTime,
                                                Day = s.Day,
                                                BranchCode = InCurrentCompany.FirstOrDefault().BranchCode,
                                                CompanyID = companyId,
                                            }).ToList();

                                            foreach (var item in magic)
                                            {
                                                NewOperatingHourList.Add(item);
                                            }

                                            getSortByTime = NewOperatingHourList.FindAll(x => x.Day == loop & x.BranchId == branchid).OrderBy(s => s.StartTime).ToList(); //find all by day by signle branch
                                        }
                                        // The same fill-in is done for the next day, so an
                                        // overnight row can be compared against stored hours the
                                        // payload did not resend.
                                        if (getSortByTime2.Count() == 0 && dbBh2.Count() > 0)
                                        {
                                            var magic2 = dbBh2.Select(s => new BulkBranchOperatingHour
                                            {
                                                BranchId = s.BranchId,
                                                IsDayOff = s.isDayOff,
                                                StartTime = s.StartTime,
                                                EndTime = s.EndTime,
                                                Day = s.Day,
                                                BranchCode = InCurrentCompany.FirstOrDefault().BranchCode,
                                                CompanyID = companyId,
                                            }).ToList();

                                            foreach (var item in magic2)
                                            {
                                                NewOperatingHourList.Add(item);
                                            }

                                            getSortByTime2 = NewOperatingHourList.Where(s => s.Day == loop + 1 & s.BranchId == branchid).OrderBy(s => s.StartTime).Select(s => s).ToList(); //find all by day by signle branch
                                        }

                                        // Day 0 is the day after day 6, so it is needed for the
                                        // wrap-around check.
                                        var getSortByDayZero = NewOperatingHourList.Where(s => s.Day == 0 && s.BranchId == branchid).OrderBy(s => s.StartTime).ToList();

                                        // On day 6, any overnight record that ends after day 0's
                                        // earliest start is rejected, unless day 0 is a day off.
                                        // Only the earliest day-0 record is compared.
                                        if (loop == 6 && getSortByTime.Count() > 0 && getSortByDayZero.Count() > 0)
                                        {

                                            foreach (var item in getSortByTime)
                                            {
                                                if (error == "")
                                                {
                                                    if (item.IsOvernight == true)
                                                    {
                                                        // These are full DateTime comparisons, so the date
                                                        // parts set by the mapping and by
                                                        // IsNormalTimeOrOvernight count as well as the
                                                        // times.
                                                        if (getSortByDayZero[0].StartTime < item.EndTime)
                                                        {
                                                            if (!getSortByDayZero[0].IsDayOff)
                                                            {
                                                                error = "Branch Id: " + branchid + ", Day " + loop + " and Day 0,  Overlap Time for Overnight Operating Hour";

                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        // If an overnight record on this day ends after the next
                                        // day's earliest start, the result is an error. For
                                        // example, Day 2 from 22:00 to 02:00 and Day 3 from 01:00
                                        // overlap, because 01:00 is earlier than 02:00. If Day 3
                                        // is a day off, nothing is reported.
                                        if (getSortByTime.Count() > 0 && getSortByTime2.Count() > 0)
                                        {
                                            foreach (var item in getSortByTime)
                                            {
                                                if (error == "")
                                                {
                                                    if (item.IsOvernight == true)
                                                    {
                                                        if (getSortByTime2[0].StartTime < item.EndTime)
                                                        {
                                                            if (!getSortByTime2[0].IsDayOff)
                                                            {
                                                                error = "Branch Id: " + branchid + ", Day " + loop + " and Day " + (loop + 1) + ", Overlap Time for Overnight Operating Hour";

                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }

                                        if (error == "")
                                        {
                                            // Same-day ranges are sorted by start time, and each
                                            // later range is tested against the first one. On the
                                            // first overlap, the later range is folded into the
                                            // first record and removed from the working list. At
                                            // most one merge happens per day on each pass.
                                            if (getSortByTime.Count() > 1) //if 2 or more records; check overlapping
                                            {
                                                int exitloop = 0;
                                                //check overlap (record is 1, 2, 3) , first checking is 1 & 2
                                                Itenso.TimePeriod.TimeRange CheckOne =
                                                    new Itenso.TimePeriod.TimeRange(getSortByTime[0].StartTime, getSortByTime[0].EndTime, false);
                                                while (exitloop < getSortByTime.Count())
                                                {
                                                    if (exitloop > 0)
                                                    {
                                                        Itenso.TimePeriod.TimeRange CheckTwo =
                                                            new Itenso.TimePeriod.TimeRange(getSortByTime[exitloop].StartTime, getSortByTime[exitloop].EndTime, false);

                                                        // A range that crosses midnight ends before it
                                                        // starts. For the overlap test it is capped at
                                                        // 23:59:59 on the date of its EndTime.
                                                        if (getSortByTime[exitloop].EndTime < getSortByTime[exitloop].StartTime) //OVERNIGHT
                                                        {
                                                            var overnightEndTime = new DateTime(getSortByTime[exitloop].EndTime.Year, getSortByTime[exitloop].EndTime.Month,
                                                                getSortByTime[exitloop].EndTime.Day, 23, 59, 59);
                                                            CheckTwo = new Itenso.TimePeriod.TimeRange(getSortByTime[exitloop].StartTime, overnightEndTime, false);

                                                            if (CheckOne.OverlapsWith(CheckTwo) == true)
                                                            {
                                                                // The first record takes the earlier start. For a
                                                                // range that crosses midnight, it keeps the original
                                                                // EndTime, not the capped one, so it stays
                                                                // overnight.
                                                                CheckOne.ExpandTo(CheckTwo);
                                                                getSortByTime[0].StartTime = CheckOne.Start;
                                                                getSortByTime[0].StartTimeString = CheckOne.Start.ToString();
                                                                getSortByTime[0].EndTime = getSortByTime[exitloop].EndTime;
                                                                getSortByTime[0].EndTimeString = getSortByTime[exitloop].EndTime.ToString();

                                                                // The getSortByTime entries refer to the same
                                                                // objects as the working list. Changes to the first
                                                                // entry therefore show up in the list, and removing
                                                                // by reference drops exactly the merged record. For
                                                                // example, 09:00–12:00 and 11:00–14:00 become one
                                                                // record, 09:00–14:00.
                                                                NewOperatingHourList.Remove(getSortByTime[exitloop]);

                                                                break; //got overlap
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (CheckOne.OverlapsWith(CheckTwo) == true)
                                                            {
                                                                CheckOne.ExpandTo(CheckTwo);
                                                                getSortByTime[0].StartTime = CheckOne.Start;
                                                                getSortByTime[0].StartTimeString = CheckOne.Start.ToString();
                                                                // A normal merge keeps the later of the two ends.
                                                                // For example, 09:00–17:00 merged with 10:00–12:00
                                                                // stays 09:00–17:00.
                                                                getSortByTime[0].EndTime = CheckOne.End;
                                                                getSortByTime[0].EndTimeString = CheckOne.End.ToString();

                                                                NewOperatingHourList.Remove(getSortByTime[exitloop]);

                                                                break; //got overlap
                                                            }
                                                        }
                                                    }
                                                    exitloop = exitloop + 1;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    loop = loop + 1;
                                }
                            }
                            else //if got error 
                            {
                                // Reached on the next branch id after an error. An error found
                                // while checking the last branch id is reported by the final else
                                // branch instead.
                                Response.IsSuccess = false;
                                Response.Message = error;
                                break;
                            }
                        }

                        //if no error && validated
                        if (error == "" & isValid)
                        {
                            var CurrentUpdateBranchIdList = PayloadOperatingHourOnlyBranchId.Distinct().ToList();

                            // Every working record is rebuilt as an entity, including stored rows
                            // copied in for days the payload left out. Times are moved onto
                            // today's date at minute precision, so 21:45:30 is stored as today
                            // 21:45. If the IsNullOrEmpty extension reports a time as empty, the
                            // 1900-01-01 defaults are used.
                            var NewBranchOperatingHourList = NewOperatingHourList.Select(s => new FfbranchOperatingHours
                            {
                                BranchId = s.BranchId,
                                StartTime = (!s.StartTime.IsNullOrEmpty()) ? DateTime.Parse(DateTime.Today.ToString("yyyy-MM-dd ") + s.StartTime.ToString("HH:mm")) : new DateTime(1900, 1, 1, 0, 0, 0),
                                EndTime = (!s.EndTime.IsNullOrEmpty()) ? DateTime.Parse(DateTime.Today.ToString("yyyy-MM-dd ") + s.EndTime.ToString("HH:mm")) : new DateTime(1900, 1, 1, 23, 59, 0),
                                Day = s.Day,
                                IsDayOff = s.IsDayOff
                            }).ToList();

                            // All stored weekly rows of the updated branches are removed, and the
                            // rebuilt set is added in their place. The set is a full replacement,
                            // not a row-by-row update.
                            var ExistingBranchOperatingHourList = _rccpContext.FfbranchOperatingHours
                                .Where(w => CurrentUpdateBranchIdList.Contains(w.BranchId)).ToList();

                            _rccpContext.FfbranchOperatingHours.RemoveRange(ExistingBranchOperatingHourList);
                            _rccpContext.FfbranchOperatingHours.AddRange(NewBranchOperatingHourList);

                            // Each new weekly row is also stored as an archive row stamped with
                            // the current UTC time.
                            var NewBranchOperatingHourArchiveList = NewBranchOperatingHourList.Select(s => new FfbranchOperatingHourArchives
                            {
                                StartTime = s.StartTime,
                                EndTime = s.EndTime,
                                Day = s.Day,
                                IsDayOff = s.IsDayOff,
                                BranchId = s.BranchId,
                                CreatedDateTime = DateTime.UtcNow
                            }).ToList();

                            _rccpContext.FfbranchOperatingHourArchives.AddRange(NewBranchOperatingHourArchiveList);

                            // Special hours are added as given, without the checks applied to
                            // weekly rows. Existing special rows are not removed here.
                            var NewBranchSpecialOperatingHourList = Payload.BranchSpecialOperatingHour.Select(s => new FfbranchSpecialOperatingHours
                            {
                                Date = s.Date,
                                StartTime = s.StartTime,
                                EndTime = s.EndTime,
                                IsDayOff = s.IsDayOff,
                                BranchId = s.BranchId,
                                Comment = s.Comment,
                            }).ToList();

                            _rccpContext.FfbranchSpecialOperatingHours.AddRange(NewBranchSpecialOperatingHourList);

                            // First() throws if no server identification row exists, and that ends
                            // in "Internal server error".
                            string thisServerGuid = _rccpContext.ServerIdentifications.Select(s => s.Guid).First();

                            // The stored GUID is upper-cased before comparing, so ServerGuid
                            // values are expected in upper case. Only branches that have weekly
                            // rows in this payload are updated.
                            var allServerBranchesToUpdate = _rccpContext.AllServerBranches.Where(w => w.ServerGuid == thisServerGuid.ToUpper() && PayloadOperatingHourOnlyBranchId.Contains(w.BranchId)).ToList();
                            PayloadOperatingHourOnlyBranchId.ForEach(thisBranchId =>
                            {
                                // Builds a compact weekly string ordered by day, in the form
                                // "day|start-end|" or "day|Off|". For example, day 0 off and day 1
                                // from 09:00 to 18:00 give "0|Off|1|09:00-18:00|". Several rows on
                                // the same day appear one after another.
                                string myOperatingHourString = "";

                                var ThisBranchOpeningHourList = NewBranchOperatingHourList.Where(w => w.BranchId == thisBranchId).ToList();

                                ThisBranchOpeningHourList = ThisBranchOpeningHourList.OrderBy(o => o.Day).ToList();

                                foreach (var item in ThisBranchOpeningHourList)
                                {
                                    string st = item.StartTime.ToString("HH:mm");
                                    string et = item.EndTime.ToString("HH:mm");
                                    int day = item.Day;
                                    var isDayOffString = item.IsDayOff ? "Off" : "";

                                    if (item.IsDayOff)
                                    {
                                        myOperatingHourString = myOperatingHourString + day.ToString() + "|" + isDayOffString + "|";
                                    }
                                    else
                                    {
                                        myOperatingHourString = myOperatingHourString + day.ToString() + "|" + st + "-" + et + "|";
                                    }

                                }

                                var thisBranchOpeningHourStringFromDb = allServerBranchesToUpdate.Where(w => w.BranchId == thisBranchId).FirstOrDefault();

                                // A branch with no matching server-branch row is skipped. Its
                                // string is built but not stored.
                                if (!thisBranchOpeningHourStringFromDb.IsNullOrEmpty())
                                {
                                    thisBranchOpeningHourStringFromDb.OperatingHour = myOperatingHourString;
                                }
                            });

                            // This is the last change queued before the single Save, which commits
                            // the deletions, additions, archive rows, special hours and these
                            // string updates together.
                            _rccpContext.AllServerBranches.UpdateRange(allServerBranchesToUpdate);

                            Save();

                            // IsSuccess is not set on this path, so its value on success comes
                            // from MethodResponse.
                            Response.Message = "Operating Hour updated";
                        }
                        else
                        {
                            // Reached when a check set an error, including one found on the last
                            // branch id, or when isValid is false.
                            Response.IsSuccess = false;
                            Response.Message = error;
                        }
                    }
                }
                else
                {
                    Response.IsSuccess = false;
                    Response.Message = "Invalid token";
                }
            }
            catch (Exception)
            {
                // Any exception, including one thrown during Save, comes back as this generic
                // message.
                Response.IsSuccess = false;
                Response.Message = "Internal server error";
            }

            return Response;
        }
    }
}
