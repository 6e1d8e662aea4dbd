/*
 * Builds a seven-day operating-hour schedule as a flat list of PulsarOperatingHour records,
 * wrapped in an ApiResponse. It covers every non-deleted branch, or only one company's branches.
 * All related tables are read once up front through queryDataService and then filtered in memory
 * per branch, reusing variables declared before the loop. For each branch, weekday flags come from
 * the first linked site group's JSON setting, else the company's work-week configuration, else the
 * company's first-day-of-week setting. For each day of the week, special hours dated in a
 * seven-day window around today replace the regular weekly hours. Each record is flagged when a
 * linked public holiday falls on that weekday in the same window.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using VelbeMex.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.Service
{
    public partial class DataRetrieverService
    {
        /// <summary>
        /// A companyId of 0 means all companies, and any other value restricts the branches to that
        /// company. The method does not throw: it returns status 200 with the list on success and
        /// status 502 with exception details otherwise.
        /// </summary>
        public ApiResponse GetBranchOperatingHour(long companyId = 0)
        {
            ApiResponse response = new ApiResponse();

            try
            {
                List<PulsarOperatingHour> operatingHourList = new List<PulsarOperatingHour>();

                List<Ffbranches> allFfbranches = new List<Ffbranches>();

                Companies thisCompany = new Companies();

                List<FfbranchOperatingHours> thisOperatingHours = new List<FfbranchOperatingHours>();

                List<FfbranchSpecialOperatingHours> thisSpecialOperatingHours = new List<FfbranchSpecialOperatingHours>();

                // The index is the DayOfWeek number, from Sunday = 0 to Saturday = 6, and true
                // means the day counts as a weekday; every day starts as true.
                List<bool> thisIsWeekDays = new List<bool> { true, true, true, true, true, true, true };

                SiteGroupLinks thisSiteGroupLinks = new SiteGroupLinks();

                string? siteGroupSettingValue = null;

                List<SiteGroupWorkWeekConfiguration> thisSGWorkWeekConfigurations = new List<SiteGroupWorkWeekConfiguration>();

                List<WorkWeekConfigurations> thisWorkWeekConfigurations = new List<WorkWeekConfigurations>();

                string thisFirstDayOfWeek = null;

                int intFirstDayOfWeek = 0;

                List<FfbranchSpecialOperatingHours> dailySpecialOperatingHours = new List<FfbranchSpecialOperatingHours>();

                List<FfbranchOperatingHours> dailyOperatingHours = new List<FfbranchOperatingHours>();

                List<long> thisSiteGroupIds = new List<long>();

                List<long> thisPublicHolidayIds = new List<long>();

                List<PublicHolidayConfigurations> thisPublicHolidayConfigurations = new List<PublicHolidayConfigurations>();

                List<PublicHolidayConfigurations> dailyPublicHolidayConfigurations = new List<PublicHolidayConfigurations>();

                // The date part of the current UTC time anchors both dated windows below.
                DateTime UTC_Date = DateTime.UtcNow.Date;

                if (companyId == 0)
                {
                    // Only branches not marked deleted are kept, across all companies.
                    allFfbranches = queryDataService.GetFfbranchesWhere(w => w.IsDeleted == false).ToList();
                }
                else
                {
                    allFfbranches = queryDataService.GetFfbranchesWhere(w => w.IsDeleted == false && w.CompanyId == companyId).ToList();
                }

                // Keeps only non-deleted companies that own at least one loaded branch, so
                // branches of deleted companies are skipped later.
                List<Companies> allCompanies = queryDataService.GetCompaniesWhere(w => w.IsDeleted == false && allFfbranches.Select(s => s.CompanyId).Contains(w.Id)).ToList();

                List<long> allCompanyIds = allCompanies.Select(s => s.Id).ToList();

                // Day values outside 0..6 are dropped, so each remaining row matches one loop
                // index, which is compared against DayOfWeek numbers.
                List<FfbranchOperatingHours> allOperatingHours = queryDataService.GetFfbranchOperatingHoursWhere(w => w.Day >= 0 && w.Day <= 6 && allFfbranches.Select(s => s.Id).Contains(w.BranchId)).ToList();

                List<CompanySettings> allCompanySettings = queryDataService.GetCompanySettingsWhere(w => allCompanyIds.Contains(w.CompanyId)).ToList();

                // The window runs from UTC_Date minus 5 days up to but excluding UTC_Date plus 2
                // days, which is exactly seven calendar days, so each weekday maps to one date.
                // For example, on a Wednesday it covers the previous Friday through Thursday.
                List<FfbranchSpecialOperatingHours> allSpecialOperatingHours = queryDataService.GetFfbranchSpecialOperatingHoursWhere(w => w.Date >= UTC_Date.AddDays(-5) && w.Date < UTC_Date.AddDays(2) && allFfbranches.Select(s => s.Id).Contains(w.BranchId)).ToList();

                List<SiteGroupLinks> allSiteGroupLinks = queryDataService.GetSiteGroupLinksWhere(w => allFfbranches.Select(s => s.Id).Contains(w.BranchId)).ToList();

                // Site groups are fetched only when a loaded branch links to them and they are not
                // deleted; a link to a deleted group yields a null setting.
                List<SiteGroups> allSiteGroups = queryDataService.GetSiteGroupsWhere(w => w.IsDeleted == false && allSiteGroupLinks.Select(s => s.SiteGroupId).Contains(w.Id)).ToList();

                List<WorkWeekConfigurations> allWorkWeekConfigurations = queryDataService.GetWorkWeekConfigurationsWhere(w => allCompanyIds.Contains(w.CompanyId)).ToList();

                // A holiday can attach either to a company or to a site group, and both kinds
                // relevant to the loaded branches are fetched here.
                List<PublicHolidayLinks> allPublicHolidayLinks = queryDataService.GetPublicHolidayLinksWhere(w => (w.GranularityType == (int)PublicHolidayLinks.GranularityEnum.Company && allCompanyIds.Contains(w.GranularityId))
                || (w.GranularityType == (int)PublicHolidayLinks.GranularityEnum.SiteGroup && allSiteGroupLinks.Select(s => s.SiteGroupId).Contains(w.GranularityId))).ToList();

                // This uses the same seven-day window as the special hours, so a holiday counts
                // only if its date lands inside it.
                List<PublicHolidayConfigurations> allPublicHolidayConfigurations = queryDataService.GetPublicHolidayConfigurationsWhere(w => allPublicHolidayLinks.Select(s => s.PublicHolidayId).Contains(w.Id) && w.PublicHolidayDateTime >= UTC_Date.AddDays(-5) && w.PublicHolidayDateTime < UTC_Date.AddDays(2)).ToList();

                allFfbranches.ForEach(ffbranch =>
                {
                    thisCompany = allCompanies.Where(w => w.Id == ffbranch.CompanyId)
                    .FirstOrDefault();

                    // A branch whose company was not loaded, because it is deleted or missing,
                    // produces no records.
                    if (!thisCompany.IsNullOrEmpty())
                    {
                        //SpecialOperatingHour
                        thisOperatingHours = allOperatingHours.Where(w => w.BranchId == ffbranch.Id).ToList();

                        thisSpecialOperatingHours = allSpecialOperatingHours.Where(w => w.BranchId == ffbranch.Id)
                        .ToList();

                        // The list is reset for each branch because it is changed in place below.
                        // Without the reset, a previous branch's false flags would carry over.
                        thisIsWeekDays = new List<bool> { true, true, true, true, true, true, true };

                        // Only the first site group link supplies the work-week setting, while
                        // every link counts for public holidays further down.
                        thisSiteGroupLinks = allSiteGroupLinks.Where(w => w.BranchId == ffbranch.Id)
                        .FirstOrDefault();

                        if (!thisSiteGroupLinks.IsNullOrEmpty())
                        {
                            siteGroupSettingValue = allSiteGroups.Where(w=>w.Id == thisSiteGroupLinks.SiteGroupId).Select(s => s.SettingValue).FirstOrDefault();
                        }
                        else
                        {
                            siteGroupSettingValue = null;
                        }

                        thisWorkWeekConfigurations = allWorkWeekConfigurations.Where(w => w.CompanyId == ffbranch.CompanyId)
                        .ToList();

                        // The site group's SettingValue is JSON, and its WorkWeekConfiguration
                        // wins when present and non-empty. Malformed JSON throws, which ends the
                        // whole call with the 502 response.
                        if (!siteGroupSettingValue.IsNullOrEmpty() && !JsonConvert.DeserializeObject<SiteGroupSettingValue>(siteGroupSettingValue).IsNullOrEmpty()
                        && !JsonConvert.DeserializeObject<SiteGroupSettingValue>(siteGroupSettingValue).WorkWeekConfiguration.IsNullOrEmpty())
                        {
                            thisSGWorkWeekConfigurations = JsonConvert.DeserializeObject<SiteGroupSettingValue>(siteGroupSettingValue).WorkWeekConfiguration;

                            thisSGWorkWeekConfigurations.ForEach(wwc =>
                            {
                                // Entries with DayOfWeek outside 0..6 are ignored, and days not
                                // listed keep the default true.
                                if (wwc.DayOfWeek >= 0 && wwc.DayOfWeek < 7)
                                {
                                    thisIsWeekDays[wwc.DayOfWeek] = wwc.IsWeekday;
                                }
                            });

                        }
                        else if (thisWorkWeekConfigurations.Count() > 0)
                        {
                            // The company's work-week rows are used only when the site group gives
                            // no configuration, and they follow the same range and default rules.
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
                            // This fallback applies only when neither configuration exists. It
                            // reads the first FirstDayOfWeek string found for the company.
                            thisFirstDayOfWeek = allCompanySettings.Where(w => w.CompanyId == ffbranch.CompanyId).Select(s => s.FirstDayOfWeek).FirstOrDefault();

                            if (!thisFirstDayOfWeek.IsNullOrEmpty())
                            {
                                // Enum.Parse throws on a value it cannot match to DayOfWeek, which
                                // ends in the 502 response.
                                intFirstDayOfWeek = (int)Enum.Parse(typeof(DayOfWeek), thisFirstDayOfWeek);

                                // The two days just before the first day of the week become
                                // non-weekdays. For example, "Monday" parses to 1, so indexes
                                // (1+5)%7 = 6 (Saturday) and (1+6)%7 = 0 (Sunday) are set to
                                // false. With an empty setting, all seven days stay true.
                                thisIsWeekDays[(intFirstDayOfWeek + 5) % 7] = false;

                                thisIsWeekDays[(intFirstDayOfWeek + 6) % 7] = false;
                            }
                        }

                        thisSiteGroupIds = allSiteGroupLinks.Where(w => w.BranchId == ffbranch.Id)
                        .Select(s => s.SiteGroupId)
                        .ToList();

                        // This collects holidays linked to the branch's company or to any site
                        // group the branch belongs to.
                        thisPublicHolidayIds = allPublicHolidayLinks.Where(w => w.GranularityType == (int)PublicHolidayLinks.GranularityEnum.Company && w.GranularityId == ffbranch.CompanyId
                        || (w.GranularityType == (int)PublicHolidayLinks.GranularityEnum.SiteGroup && thisSiteGroupIds.Contains(w.GranularityId)))
                        .Select(s => s.PublicHolidayId)
                        .ToList();

                        thisPublicHolidayConfigurations = allPublicHolidayConfigurations.Where(w => thisPublicHolidayIds.Contains(w.Id))
                        .ToList();

                        // i runs over the DayOfWeek numbers, with Sunday as 0, and is used both to
                        // match dates and to index thisIsWeekDays.
                        for (int i = 0; i < 7; i++)
                        {
                            // When at least one linked holiday in the window falls on weekday i,
                            // every record emitted for that day gets IsPublicHoliday set.
                            dailyPublicHolidayConfigurations = thisPublicHolidayConfigurations.Where(w => (int)(w.PublicHolidayDateTime).DayOfWeek == i)
                            .ToList();

                            dailySpecialOperatingHours = thisSpecialOperatingHours.Where(w => (int)(w.Date).DayOfWeek == i)
                            .ToList();

                            // Any special-hour row on this weekday replaces all regular rows for
                            // the day. A day with neither kind of row produces no record.
                            if (dailySpecialOperatingHours.Count() > 0)
                            {
                                // IsOvernight is true when the start time of day is later than the
                                // end time, as in 22:00 to 06:00, and equal times give false.
                                operatingHourList.AddRange(dailySpecialOperatingHours.Select(s => new PulsarOperatingHour
                                {
                                    TypeId = s.BranchId,
                                    DayOfWeek = (int)s.Date.DayOfWeek,
                                    StartTime = s.StartTime,
                                    EndTime = s.EndTime,
                                    IsOvernight = s.StartTime.TimeOfDay > s.EndTime.TimeOfDay,
                                    IsDayOff = s.IsDayOff,
                                    IsWeekDay = thisIsWeekDays[i],
                                    IsPublicHoliday = dailyPublicHolidayConfigurations.Count() > 0,
                                    IsSpecialOp = true,
                                })
                                .ToList());
                            }
                            else
                            {
                                // Regular weekly rows are matched by their Day number, and a
                                // branch may have several rows for one day, each emitted
                                // separately.
                                dailyOperatingHours = thisOperatingHours.Where(w => w.Day == i)
                                .ToList();

                                operatingHourList.AddRange(dailyOperatingHours.Select(s => new PulsarOperatingHour
                                {
                                    TypeId = s.BranchId,
                                    DayOfWeek = s.Day,
                                    StartTime = s.StartTime,
                                    EndTime = s.EndTime,
                                    IsOvernight = s.StartTime.TimeOfDay > s.EndTime.TimeOfDay,
                                    IsDayOff = s.IsDayOff,
                                    IsWeekDay = thisIsWeekDays[i],
                                    IsPublicHoliday = dailyPublicHolidayConfigurations.Count() > 0,
                                    IsSpecialOp = false,
                                })
                                .ToList());
                            }
                        }
                    }
                });

                // Records from all branches are returned together in one list, with TypeId
                // carrying the branch id to tell them apart.
                response.Status = 200;

                response.Data = operatingHourList;

                response.Message = "OK";
            }
            catch (Exception e)
            {
                // Any exception from the queries, the JSON, or the day parsing lands here. The
                // records collected so far are discarded, and only the status and message are set.
                response.Status = 502;

                response.Error = "Bad Gateway";

                response.Message = Utility.ProcessExceptionDetails(e);
            }

            return response;
        }
    }
}
