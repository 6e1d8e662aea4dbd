/*
 * Builds a weekly operating-hour list for every active area, either across all companies or for
 * one company, and returns it in an ApiResponse. It loads all the related rows up front: areas,
 * branches, companies, hour rows, company settings, site group links and groups, work-week
 * configurations, holiday links and holiday dates. It then walks each area in memory to choose its
 * hour rows, work out which days count as weekdays, and mark the weekdays that fall on a public
 * holiday in the current seven-day window. The loop reuses several working variables declared
 * outside it, so each area must reset any value it reads later.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using VelbeMex.ViewModel;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// A companyId of 0 means every company; any other value limits branches and areas to that
        /// company. Any exception in loading or processing becomes a 502 response instead of being
        /// thrown.
        /// </summary>
        public ApiResponse GetAreaOperatingHour(long companyId = 0)
        {
            ApiResponse apiResponse = new ApiResponse();

            try
            {
                List<PulsarOperatingHour> operatingHourList = new List<PulsarOperatingHour>();

                //Get Ffareas
                List<Ffareas> allFfareas = new List<Ffareas>();

                //Get Ffbranches
                List<Ffbranches> allFfbranches = new List<Ffbranches>();

                //Loop through current areas and save operating hours
                Ffbranches thisFfbranch = new Ffbranches();
                Companies thisCompany = new Companies();
                List<FfbranchOperatingHours> thisOperatingHours = new List<FfbranchOperatingHours>();

                //WeekDay (IsWeekDay)
                //SiteGroups: WorkWeekConfigurations
                //SiteGroups: PublicHolidays
                List<bool> thisIsWeekDays = new List<bool>() {true, true, true, true, true, true, true};
                SiteGroupLinks thisSiteGroupLinks = new SiteGroupLinks();
                string siteGroupSettingValue = null;
                List<SiteGroupWorkWeekConfiguration> thisSGWorkWeekConfigurations = new List<SiteGroupWorkWeekConfiguration>();
                List<WorkWeekConfigurations> thisWorkWeekConfigurations = new List<WorkWeekConfigurations>();
                string thisFirstDayOfWeek = null;
                int intFirstDayOfWeek = 0;
                // Per-day slice of thisOperatingHours, rebuilt for each day index inside the area
                // loop.
                List<FfbranchOperatingHours> dailyOperatingHours = new List<FfbranchOperatingHours>();

                List<long> thisSiteGroupIds = new List<long>();
                List<long> thisPublicHolidayIds = new List<long>();
                List<PublicHolidayConfigurations> thisPublicHolidayConfigurations = new List<PublicHolidayConfigurations>();
                List<PublicHolidayConfigurations> dailyPublicHolidayConfigurations = new List<PublicHolidayConfigurations>();

                // Start of today in UTC; it anchors the public holiday window below.
                DateTime UTC_Date = DateTime.UtcNow.Date;

                //GET BASIC DATA
                if (companyId == 0)
                {
                    // With no company given, areas are the starting point, and only branches that
                    // own at least one loaded area are kept.
                    allFfareas = queryDataService.GetFfareasWhere(w =>
                            w.IsDeleted == false
                        ).ToList();

                    allFfbranches = queryDataService.GetFfbranchesWhere(w =>
                            w.IsDeleted == false
                            && allFfareas.Select(s => s.BranchId).Contains(w.Id)
                        ).ToList();                    
                }
                else
                {
                    // For a single company, branches are the starting point, and areas are limited
                    // to those branches.
                    allFfbranches = queryDataService.GetFfbranchesWhere(w =>
                            w.IsDeleted == false
                            && w.CompanyId == companyId
                        ).ToList();

                    allFfareas = queryDataService.GetFfareasWhere(w =>
                            w.IsDeleted == false
                            && allFfbranches.Select(s => s.Id).Contains(w.BranchId)
                        ).ToList();                        
                }

                // Companies are taken from the loaded branches, so a deleted company drops all of
                // its branches' areas in the loop below.
                List<Companies> allCompanies = queryDataService.GetCompaniesWhere(w =>
                        w.IsDeleted == false
                        && allFfbranches.Select(s => s.CompanyId).Contains(w.Id)
                    ).ToList();

                List<long> allCompanyIds = allCompanies.Select(s => s.Id).ToList();

                // Areas with their own hours are matched by area id, while areas that follow their
                // site are matched by branch id. One query therefore fetches both kinds of hour
                // rows, limited to day numbers 0 to 6.
                List<long> notFollowSiteOH = allFfareas.Where(w => w.FollowSiteOperatingHour == false).Select(s => s.Id).ToList();
                List<long> followSiteOH = allFfareas.Where(w => w.FollowSiteOperatingHour == true).Select(s => s.BranchId).ToList();
                List<FfbranchOperatingHours> allOperatingHours = queryDataService.GetFfbranchOperatingHoursWhere(w =>
                        w.Day >= 0
                        && w.Day <= 6
                        && (
                            notFollowSiteOH.Contains(w.AreaId)
                            || followSiteOH.Contains(w.BranchId)
                        )
                    ).ToList();

                List<CompanySettings> allCompanySettings = queryDataService.GetCompanySettingsWhere(w =>
                        allCompanyIds.Contains(w.CompanyId)
                    ).ToList();

                // Every site group link of each branch is loaded, because the holiday lookup uses
                // all of them, not only the first.
                List<SiteGroupLinks> allSiteGroupLinks = queryDataService.GetSiteGroupLinksWhere(w => 
                        allFfbranches.Select(s => s.Id).Contains(w.BranchId)
                    ).ToList();

                List<SiteGroups> allSiteGroups = queryDataService.GetSiteGroupsWhere(w =>
                        w.IsDeleted == false
                        && allSiteGroupLinks.Select(s => s.SiteGroupId).Contains(w.Id)
                    ).ToList();

                List<WorkWeekConfigurations> allWorkWeekConfigurations = queryDataService.GetWorkWeekConfigurationsWhere(w =>
                        allCompanyIds.Contains(w.CompanyId)
                    ).ToList();

                // Type 4 links are matched against company ids and type 7 links against site group
                // ids; no other types are loaded.
                List<PublicHolidayLinks> allPublicHolidayLinks = queryDataService.GetPublicHolidayLinksWhere(w => 
                        (w.GranularityType == 4 && allCompanyIds.Contains(w.GranularityId))
                        ||
                        (w.GranularityType == 7 && allSiteGroupLinks.Select(s => s.SiteGroupId).Contains(w.GranularityId))
                    ).ToList();

                // The window runs from five days ago up to, but not including, two days ahead,
                // which is seven calendar days. Each weekday therefore maps to exactly one date;
                // for example, if today is Wednesday, the window runs from Friday to next
                // Thursday.
                List<PublicHolidayConfigurations> allPublicHolidayConfigurations = queryDataService.GetPublicHolidayConfigurationsWhere(w =>
                            allPublicHolidayLinks.Select(s => s.PublicHolidayId).Contains(w.Id)
                            && w.PublicHolidayDateTime >= UTC_Date.AddDays(-5)
                            && w.PublicHolidayDateTime < UTC_Date.AddDays(2)
                    ).ToList();

                //GET IS WEEKDAY
                allFfareas.ForEach(ffarea =>
                {
                    // An area whose branch was not loaded, or whose branch's company was not
                    // loaded, yields no rows at all.
                    thisFfbranch = allFfbranches.Where(w => w.Id == ffarea.BranchId).FirstOrDefault();

                    if (!thisFfbranch.IsNullOrEmpty())
                    {
                        thisCompany = allCompanies.Where(w => w.Id == thisFfbranch.CompanyId).FirstOrDefault();

                        if (!thisCompany.IsNullOrEmpty())
                        {
                            //Get operating hours
                            if (ffarea.FollowSiteOperatingHour == true)
                            {
                                // Hours are taken from the branch rows, leaving out rows that belong
                                // to areas with their own custom hours.
                                thisOperatingHours = allOperatingHours.Where(w => w.BranchId == ffarea.BranchId && !notFollowSiteOH.Contains(w.AreaId)).ToList();
                            }
                            else
                            {
                                // Areas with custom hours use only rows tagged with their own area
                                // id.
                                thisOperatingHours = allOperatingHours.Where(w => w.AreaId == ffarea.Id).ToList();
                            }

                            //Reset IsWeekDay
                            thisIsWeekDays = new List<bool>() {true, true, true, true, true, true, true};

                            //Get Site Group Link
                            thisSiteGroupLinks = allSiteGroupLinks.Where(w => w.BranchId == thisFfbranch.Id).FirstOrDefault();

                            // Only the first link of the branch decides the site group used for
                            // the work week.
                            if (!thisSiteGroupLinks.IsNullOrEmpty())
                            {
                                //Get SiteGroup
                                siteGroupSettingValue = allSiteGroups.Where(w => w.Id == thisSiteGroupLinks.SiteGroupId).Select(s => s.SettingValue).FirstOrDefault();
                            }
                            else
                            {
                                // Reset here so that a previous area's site group value cannot
                                // carry over into this area.
                                siteGroupSettingValue = null;
                            }

                            //Get WorkWeekConfigurations
                            thisWorkWeekConfigurations = allWorkWeekConfigurations.Where( w => w.CompanyId == thisFfbranch.CompanyId ).ToList();

                            // The work-week source has a fixed priority: the site group's JSON
                            // setting first, then the company's work-week rows, then the company's
                            // first-day-of-week setting. If all three are empty, all seven days
                            // stay weekdays. Invalid JSON throws and ends the whole call with a
                            // 502.
                            if (!siteGroupSettingValue.IsNullOrEmpty()
                                && !JsonConvert.DeserializeObject<SiteGroupSettingValue>(siteGroupSettingValue).IsNullOrEmpty()
                                && !JsonConvert.DeserializeObject<SiteGroupSettingValue>(siteGroupSettingValue).WorkWeekConfiguration.IsNullOrEmpty()
                            )
                            {
                                thisSGWorkWeekConfigurations = JsonConvert.DeserializeObject<SiteGroupSettingValue>(siteGroupSettingValue).WorkWeekConfiguration;

                                thisSGWorkWeekConfigurations.ForEach(wwc =>
                                {
                                    // Entries whose DayOfWeek is outside 0 to 6 are skipped
                                    // instead of indexing past the list; days that are not listed
                                    // keep their default of true.
                                    if (wwc.DayOfWeek >= 0 && wwc.DayOfWeek < 7)
                                    {
                                        thisIsWeekDays[wwc.DayOfWeek] = wwc.IsWeekday;
                                    }
                                });
                            }
                            else if(thisWorkWeekConfigurations.Count() > 0)
                            {
                                thisWorkWeekConfigurations.ForEach(wwc =>
                                {
                                    if (wwc.DayOfWeek >= 0 && wwc.DayOfWeek < 7)
                                    {
                                        thisIsWeekDays[wwc.DayOfWeek] = wwc.IsWeekday;
                                    }
                                });
                            }
                            else
                            {
                                //Get FirstDayOfWeek
                                thisFirstDayOfWeek = allCompanySettings.Where(w => w.CompanyId == thisFfbranch.CompanyId).Select(s => s.FirstDayOfWeek).FirstOrDefault();

                                // The two days before the first day of the week become
                                // non-weekdays. For example, "Monday" parses to 1, so days (1+5)%7
                                // = 6 and (1+6)%7 = 0, that is Saturday and Sunday, are set to
                                // false. A name that DayOfWeek cannot parse throws and yields a
                                // 502.
                                if(!thisFirstDayOfWeek.IsNullOrEmpty())
                                {
                                    intFirstDayOfWeek = (int)Enum.Parse(typeof(DayOfWeek), thisFirstDayOfWeek);
                                    thisIsWeekDays[(intFirstDayOfWeek+5)%7] = false;
                                    thisIsWeekDays[(intFirstDayOfWeek+6)%7] = false;
                                }
                            }

                            //GET PUBLIC HOLIDAYS
                            thisSiteGroupIds = allSiteGroupLinks.Where(w =>
                                    w.BranchId == thisFfbranch.Id
                                ).Select(s => s.SiteGroupId
                                ).ToList();

                            // An area gets a company's holidays and the holidays of every site
                            // group its branch links to.
                            thisPublicHolidayIds = allPublicHolidayLinks.Where(w =>
                                    (w.GranularityType == 4 && w.GranularityId == thisCompany.Id)
                                    ||
                                    (w.GranularityType == 7 && thisSiteGroupIds.Contains(w.GranularityId))
                                ).Select(s => s.PublicHolidayId
                                ).ToList();
                            
                            // Only holiday configurations already inside the seven-day window are
                            // left, because allPublicHolidayConfigurations was filtered by date.
                            thisPublicHolidayConfigurations = allPublicHolidayConfigurations.Where(w =>
                                    thisPublicHolidayIds.Contains(w.Id)
                                ).ToList();

                            //Loop through 7 days
                            for (int index = 0; index < 7; index++)
                            {
                                // The loop index is compared both with the hour row's Day and with
                                // the .NET DayOfWeek number of the holiday date (Sunday = 0). A
                                // day is a holiday if any linked holiday falls on that weekday
                                // within the window.
                                dailyPublicHolidayConfigurations = thisPublicHolidayConfigurations.Where(w => (int)w.PublicHolidayDateTime.DayOfWeek == index).ToList();
                                dailyOperatingHours = thisOperatingHours.Where(w => w.Day == index).ToList();
                                // Each hour row for the day becomes one output item keyed by area
                                // id, so a day with no rows produces nothing. A start later than
                                // the end marks the row as overnight; for example, 22:00 to 06:00
                                // gives true. IsSpecialOp is always false here.
                                operatingHourList.AddRange(dailyOperatingHours.Select(s => new PulsarOperatingHour
                                {
                                    TypeId = ffarea.Id,
                                    DayOfWeek = s.Day,
                                    StartTime = s.StartTime,
                                    EndTime = s.EndTime,
                                    IsOvernight = s.StartTime.TimeOfDay>s.EndTime.TimeOfDay,
                                    IsDayOff = s.IsDayOff,
                                    IsWeekDay = thisIsWeekDays[index],
                                    IsPublicHoliday = dailyPublicHolidayConfigurations.Count() > 0,
                                    IsSpecialOp = false
                                }).ToList());
                            }
                        }
                    }
                });

                // The status is 200 even when no area produced rows, in which case Data is an
                // empty list.
                apiResponse.Status = 200;
                apiResponse.Data = operatingHourList;
                apiResponse.Message = "OK";
            }
            catch (Exception ex)
            {
                // The exception details go into Message, and Data stays unset.
                apiResponse.Status = 502;
                apiResponse.Error = "Bad Gateway";
                apiResponse.Message = ex.ProcessExceptionDetails();
            }

            return apiResponse;
        }
    }
}
