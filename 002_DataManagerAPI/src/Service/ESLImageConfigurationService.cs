/*
 * Saves and removes an area's display configuration, which is kept as one configuration row, a set
 * of amenity rows and one image row. SaveAreaSpaceConfiguration works out which areas the caller's
 * token can reach and loads whatever is already stored for the requested area. It then folds a
 * list of typed name/value changes into those in-memory objects, and only after that writes each
 * kind of record through its entity service, choosing create, update or delete.
 * DeleteAreaSpaceConfiguration uses the same access scoping and lookups, then deletes whatever it
 * finds. The configuration, amenity and image services are all built over the context passed to
 * the constructor.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using Microsoft.Extensions.Configuration;
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Services;
using Microsoft.Extensions.Configuration.Json;
using System.Collections.Concurrent;
using RestSharp;
using Minio;
using Minio.DataModel;
using Microsoft.AspNetCore.Mvc;
using DataManagerAPI.Models;
using GraphQL.Utilities;
using NodaTime;
using Minio.Exceptions;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace DataManagerAPI.Service
{
    public partial class ESLImageConfigurationService : IESLImageConfigurationService
    {
        private readonly DataManagerAPI.Services.AreaSpaceConfigurationsService areaSpaceConfigurationsService;

        private readonly DataManagerAPI.Services.AreaSpaceAmenitysService areaSpaceAmenitiesService;
        private readonly DataManagerAPI.Services.AreaSpaceImagesService areaSpaceImagesService;

        private readonly DataManagerAPI.Services.BookingSchedulesService bookingSchedulesService;
        private readonly DataManagerAPI.Services.EslAreaSpaceLinkService eslAreaSpaceLinksService;
        private readonly DataManagerAPI.Services.LocationsService locationsService;
        private readonly DataManagerAPI.Services.FfareasService ffareasService;
        private readonly DataManagerAPI.Services.LocationAreaLinksService locationAreaLinkService;
        /// <summary>
        /// Queried directly for branch and area ids when computing which areas the caller may
        /// reach, and also handed to each entity service built in the constructor.
        /// </summary>
        private readonly RetailCamControlPanelContext _retailCamControlPanelContext;
        private readonly DataRetrieverService dataRetrieverService;
        private readonly QueryDataService queryDataService;

        /// <summary>
        /// Every helper service is built here from the given context rather than received from
        /// outside, so each instance of this class has its own set of services.
        /// </summary>
        public ESLImageConfigurationService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            _retailCamControlPanelContext = retailCamControlPanelContext;
            areaSpaceConfigurationsService = new DataManagerAPI.Services.AreaSpaceConfigurationsService(retailCamControlPanelContext);
            areaSpaceAmenitiesService = new DataManagerAPI.Services.AreaSpaceAmenitysService(retailCamControlPanelContext);
            areaSpaceImagesService = new DataManagerAPI.Services.AreaSpaceImagesService(retailCamControlPanelContext);
            bookingSchedulesService = new DataManagerAPI.Services.BookingSchedulesService(retailCamControlPanelContext);
            eslAreaSpaceLinksService = new DataManagerAPI.Services.EslAreaSpaceLinkService(retailCamControlPanelContext);
            locationsService = new DataManagerAPI.Services.LocationsService(retailCamControlPanelContext);
            ffareasService = new DataManagerAPI.Services.FfareasService(retailCamControlPanelContext);
            locationAreaLinkService = new DataManagerAPI.Services.LocationAreaLinksService(retailCamControlPanelContext);
            dataRetrieverService = new DataRetrieverService(new RetailCamControlPanelContext());
            queryDataService = new QueryDataService(retailCamControlPanelContext);
        }

        /// <summary>
        /// Returns Status 403 when a non-superadmin asks for an area outside their reach, and 500
        /// when creation cannot be confirmed or when any exception is thrown. On success this
        /// method never sets Status. Nothing is written until every change in the list has been
        /// applied in memory, so an exception while reading the changes leaves stored data
        /// untouched.
        /// </summary>
        public ApiResponse SaveAreaSpaceConfiguration(SaveObj areaSpaceConfigObj, AccessToken DecryptedAccessToken)
        {
            ApiResponse result = new ApiResponse();
            long AreaId = areaSpaceConfigObj.AreaId;
            bool IsUpdate = areaSpaceConfigObj.IsUpdate;
            // Both persistence branches below require this flag, so when it is false the changes
            // are applied in memory and then dropped, and the response carries no error.
            bool IsOwnServerNotMeta = areaSpaceConfigObj.IsOwnServerNotMeta;
            // Each change carries a DataType, a ConfigName and a SelectedValue string, and the
            // switch below routes on those fields.
            List<ConfigurationChange> configurationChanges = areaSpaceConfigObj.configurationChanges;

            bool FromDataSyncToCentralServer = areaSpaceConfigObj.FromDataSyncToCentralServer;

            try
            {
                // Branches of the token's company whose ids are also in the token's accessible
                // branch ids. The area list below holds every area in those branches. Both lists
                // are computed for every role, but superadmins skip the checks that use them.
                List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w =>
                                                             w.CompanyId == DecryptedAccessToken.CompanyID
                                                             && (Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id))
                                                         ).Select(s => s.Id).ToList();
                List<long> accessibleAreaIdList = _retailCamControlPanelContext.Ffareas.Where(w =>
                                                             accessibleBranchIdList.Contains(w.BranchId)
                                                         ).Select(s => s.Id).ToList();

                AreaSpaceConfigurations areaSpaceConfigurations = new AreaSpaceConfigurations();
                List<AreaSpaceAmenities> areaSpaceAmenitiesExisting = new List<AreaSpaceAmenities>();
                List<AreaSpaceAmenities> areaSpaceAmenitiesDelete = new List<AreaSpaceAmenities>();
                List<AreaSpaceAmenities> areaSpaceAmenitiesInsert = new List<AreaSpaceAmenities>();
                AreaSpaceImages areaSpaceImages = new AreaSpaceImages();

                // Any role other than the exact string superadmin must have the area in its
                // accessible list. The three lookups then repeat that filter alongside the AreaId
                // match.
                if (DecryptedAccessToken.Role != "superadmin")
                {
                    if (!accessibleAreaIdList.Contains(AreaId))
                    {
                        result.Status = 403;
                        result.Error = "Access to the requested area is not permitted. \n";
                        return result;
                    }

                    areaSpaceConfigurations = areaSpaceConfigurationsService.GetAreaSpaceConfiguration(s => accessibleAreaIdList.Contains(s.AreaId) && s.AreaId == AreaId);
                    areaSpaceAmenitiesExisting = areaSpaceAmenitiesService.GetAreaSpaceAmenities(s => accessibleAreaIdList.Contains(s.AreaId) && s.AreaId == AreaId).ToList();
                    areaSpaceImages = areaSpaceImagesService.GetAreaSpaceImage(s => accessibleAreaIdList.Contains(s.AreaId) && s.AreaId == AreaId);
                }
                else
                {
                    // Superadmin lookups match on AreaId alone, across all companies.
                    areaSpaceConfigurations = areaSpaceConfigurationsService.GetAreaSpaceConfiguration(s => s.AreaId == AreaId);
                    areaSpaceAmenitiesExisting = areaSpaceAmenitiesService.GetAreaSpaceAmenities(s => s.AreaId == AreaId).ToList();
                    areaSpaceImages = areaSpaceImagesService.GetAreaSpaceImage(s => s.AreaId == AreaId);
                }

                // With no stored configuration, start a fresh one for this area and the token's
                // company with an empty Id. The update branch later treats that empty Id as the
                // signal to create a row rather than update one.
                if (areaSpaceConfigurations == null)
                {
                    areaSpaceConfigurations = new AreaSpaceConfigurations()
                    {
                        AreaId = AreaId,
                        CompanyId = DecryptedAccessToken.CompanyID
                    };
                }

                // Likewise a fresh image record with an empty Id, so the image step below can tell
                // a new row from a stored one.
                if (areaSpaceImages == null)
                {
                    areaSpaceImages = new AreaSpaceImages()
                    {
                        AreaId = AreaId
                    };
                }

                // Changes are applied in list order, so a later change to the same name overwrites
                // an earlier one. Unknown data types or config names fall through to default and
                // are ignored.
                configurationChanges.ForEach(configurationChange =>
                {
                    string DataType = configurationChange.DataType;
                    string ConfigName = configurationChange.ConfigName;
                    string SelectedValue = configurationChange.SelectedValue;
                    switch (DataType)
                    {
                        case "bool":
                            {
                                // Only the exact string True gives true. Values such as true, TRUE
                                // or 1 all give false.
                                bool resultValue = SelectedValue == "True" ? true : false;
                                switch (ConfigName)
                                {
                                    case "ShowServicesButton":
                                        {
                                            areaSpaceConfigurations.ShowServicesButton = resultValue;
                                            break;
                                        }
                                    case "ShowDateTime":
                                        {
                                            areaSpaceConfigurations.ShowDateTime = resultValue;
                                            break;
                                        }
                                    case "ShowWi-Fi-Details":
                                        {
                                            areaSpaceConfigurations.ShowWifiDetails = resultValue;
                                            break;
                                        }
                                    case "ShowTouchlessConfiguration":
                                        {
                                            areaSpaceConfigurations.ShowTouchlessConfiguration = resultValue;
                                            break;
                                        }
                                    case "bookeyStatus":
                                        {
                                            areaSpaceConfigurations.BookeyStatus = resultValue;
                                            break;
                                        }

                                    case "displayToggle":
                                        {
                                            areaSpaceConfigurations.DisplayToggle = resultValue;
                                            break;
                                        }
                                    case "status":
                                        {
                                            areaSpaceConfigurations.Status = resultValue;
                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                            break;
                        case "char":
                            {
                                // Text settings are copied as given. The four interval settings at
                                // the end of this group go through int.Parse, so a non-numeric
                                // value throws, skips the rest of the list and ends in the 500
                                // response from the catch block.
                                switch (ConfigName)
                                {
                                    case "theme":
                                        {
                                            areaSpaceConfigurations.Theme = SelectedValue;
                                            break;
                                        }
                                    case "wifiBssId":
                                        {
                                            areaSpaceConfigurations.WifiBssId = SelectedValue;
                                            break;
                                        }

                                    case "wifiUsername":
                                        {
                                            areaSpaceConfigurations.WifiUsername = SelectedValue;
                                            break;
                                        }

                                    case "wifiPassword":
                                        {
                                            areaSpaceConfigurations.WifiPassword = SelectedValue;
                                            break;
                                        }

                                    case "advertisementVideo":
                                        {
                                            areaSpaceConfigurations.AdvertisementVideo = SelectedValue;
                                            break;
                                        }

                                    // Under the char type this name sets the configuration field.
                                    // The same name under the image type sets the image record
                                    // instead.
                                    case "mainPageDisplayImage":
                                        {
                                            areaSpaceConfigurations.MainPageDisplayImage = SelectedValue;
                                            break;
                                        }

                                    case "calendarId":
                                        {
                                            areaSpaceConfigurations.CalendarId = SelectedValue;
                                            break;
                                        }

                                    case "analyticsId":
                                        {
                                            areaSpaceConfigurations.AnalyticsId = SelectedValue;
                                            break;
                                        }
                                    case "other":
                                        {
                                            areaSpaceConfigurations.Other = SelectedValue;
                                            break;
                                        }
                                    case "earlyIntervalMinute":
                                        {
                                            // For example, "15" sets 15 minutes, while "" or
                                            // "15.5" throws a FormatException.
                                            areaSpaceConfigurations.EarlyIntervalMinute = int.Parse(SelectedValue);
                                            break;
                                        }
                                    case "earlyIntervalMinuteMax":
                                        {
                                            areaSpaceConfigurations.EarlyIntervalMinuteMax = int.Parse(SelectedValue);
                                            break;
                                        }
                                    case "bookedTimeBeforeIntervalMinute":
                                        {
                                            areaSpaceConfigurations.BookedTimeBeforeIntervalMinute = int.Parse(SelectedValue);
                                            break;
                                        }
                                    case "shiftCancelIntervalMinute":
                                        {
                                            areaSpaceConfigurations.ShiftCancelIntervalMinute = int.Parse(SelectedValue);
                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                            break;
                        case "amenity":
                            {
                                switch (ConfigName)
                                {
                                    case "publicAmenities":
                                        {
                                            // The selection is a comma-separated list of amenity
                                            // unique names, trimmed of surrounding spaces. Stored
                                            // amenities missing from it are queued for deletion,
                                            // and selected names not yet stored are queued for
                                            // insertion. Example: with wifi and tv stored and a
                                            // selection of "tv, coffee", wifi is deleted, coffee
                                            // is inserted and tv is left alone.
                                            string[] selectedAmenityUniqueNameList = SelectedValue.Split(',');
                                            selectedAmenityUniqueNameList = selectedAmenityUniqueNameList.Select(s => s.Trim()).ToArray();

                                            List<string> amenityToDeleteUniqueNameList = areaSpaceAmenitiesExisting.Where(w => !selectedAmenityUniqueNameList.Contains(w.UniqueName)).Select(s => s.UniqueName).ToList();
                                            // Except yields distinct names, so "coffee, coffee"
                                            // queues only one insertion.
                                            List<string> amenityToInsertUniqueNameList = selectedAmenityUniqueNameList.Except(areaSpaceAmenitiesExisting.Select(s => s.UniqueName).ToList()).ToList();

                                            // Maps the names back to the records loaded above, so
                                            // the delete call receives those records rather than
                                            // new objects.
                                            List<AreaSpaceAmenities> amenityToDelete = areaSpaceAmenitiesExisting.Where(w => amenityToDeleteUniqueNameList.Contains(w.UniqueName)).ToList();

                                            areaSpaceAmenitiesDelete.AddRange(amenityToDelete);

                                            foreach (string item in amenityToInsertUniqueNameList)
                                            {
                                                // Each new row gets a fresh Guid and takes the
                                                // requested area and the token's company.
                                                AreaSpaceAmenities tamenity = new AreaSpaceAmenities()
                                                {
                                                    Id = Guid.NewGuid(),
                                                    UniqueName = item,
                                                    AreaId = AreaId,
                                                    CompanyId = DecryptedAccessToken.CompanyID
                                                };
                                                areaSpaceAmenitiesInsert.Add(tamenity);
                                            }

                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                            break;
                        case "image":
                            {
                                switch (ConfigName)
                                {
                                    case "companyIcon":
                                        {
                                            // Image values land on the image record, which is
                                            // persisted separately from the configuration row.
                                            areaSpaceImages.CompanyIcon = SelectedValue;
                                            break;
                                        }
                                    case "mainPageDisplayImage":
                                        {
                                            areaSpaceImages.MainPageDisplayImages = SelectedValue;
                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                            break;

                        default:
                            break;
                    }
                });

                // Update path: the configuration is created when it was built above (empty Id,
                // matching area and company) and updated otherwise. Amenity inserts and deletes
                // are sent only when their lists are non-empty.
                if (IsUpdate)
                {
                    if (IsOwnServerNotMeta)
                    {
                        if (areaSpaceConfigurations.Id == Guid.Empty && areaSpaceConfigurations.AreaId == AreaId && areaSpaceConfigurations.CompanyId == DecryptedAccessToken.CompanyID)
                        {
                            areaSpaceConfigurationsService.CreateAreaSpaceConfigurations(areaSpaceConfigurations);
                        }
                        else
                        {
                            areaSpaceConfigurationsService.UpdateAreaSpaceConfigurations(areaSpaceConfigurations);
                        }

                        //process areaSpaceAmenitiesInsert
                        if (areaSpaceAmenitiesInsert.Count() > 0)
                        {
                            // Inserts are sent before deletes. The two lists never share a unique
                            // name, because one comes from stored rows and the other from names
                            // not yet stored.
                            areaSpaceAmenitiesService.CreateAreaSpaceAmenitiesList(areaSpaceAmenitiesInsert);
                        }

                        //process areaSpaceAmenitiesDelete
                        if (areaSpaceAmenitiesDelete.Count() > 0)
                        {
                            areaSpaceAmenitiesService.DeleteAreaSpaceAmenitiesList(areaSpaceAmenitiesDelete);
                        }
                        //process areaSpaceImages
                        if (areaSpaceImages.Id != Guid.Empty && !areaSpaceImages.ImagePath.IsNullOrEmpty())
                        {
                            //update
                            areaSpaceImagesService.UpdateAreaSpaceImages(areaSpaceImages);
                        }
                        else if (!areaSpaceImages.ImagePath.IsNullOrEmpty() && areaSpaceImages.Id == Guid.Empty)
                        {
                            //create
                            areaSpaceImages.Id = Guid.NewGuid();
                            areaSpaceImagesService.CreateAreaSpaceImages(areaSpaceImages);
                        }
                        else if (areaSpaceImages.Id != Guid.Empty && areaSpaceImages.ImagePath.IsNullOrEmpty())
                        {
                            //delete
                            areaSpaceImagesService.DeleteAreaSpaceImages(areaSpaceImages);
                        }
                    }
                }
                else
                {
                    // Create path: the configuration always gets a new Id and is inserted.
                    if (IsOwnServerNotMeta)
                    {
                        if (areaSpaceConfigurations != null)
                        {
                            areaSpaceConfigurations.Id = Guid.NewGuid();
                            areaSpaceConfigurationsService.CreateAreaSpaceConfigurations(areaSpaceConfigurations);

                            // Re-reads by area and company to confirm a row exists before any
                            // amenity or image is written. If none is found, the response is set
                            // to 500 and nothing more is written.
                            List<AreaSpaceConfigurations> areaSpaceConfigurationsList = areaSpaceConfigurationsService.GetAreaSpaceConfigurations(s => s.AreaId == areaSpaceConfigurations.AreaId && s.CompanyId == areaSpaceConfigurations.CompanyId).ToList();

                            if (areaSpaceConfigurationsList.Count() > 0)
                            {
                                // On this path only amenity insertions are sent; queued amenity
                                // deletions are applied only on the update path.
                                if (areaSpaceAmenitiesInsert.Count() > 0)
                                {
                                    areaSpaceAmenitiesService.CreateAreaSpaceAmenitiesList(areaSpaceAmenitiesInsert);
                                }

                                // The image is created only when it has a path and a non-zero
                                // area, and it gets a fresh Id first.
                                if (areaSpaceImages != null && !areaSpaceImages.ImagePath.IsNullOrEmpty() && areaSpaceImages.AreaId != 0)
                                {
                                    //create
                                    areaSpaceImages.Id = Guid.NewGuid();
                                    areaSpaceImagesService.CreateAreaSpaceImages(areaSpaceImages);
                                }

                            }
                            else
                            {
                                result.Status = 500;
                                result.Error = "Area Space Configuration Creation Failed. \n";
                            }
                        }
                        else
                        {
                            result.Status = 500;
                            result.Error = "Area Space Configuration Creation Failed. \n";
                        }


                    }
                }



            }

            catch (Exception e)
            {
                result.Status = 500;
                result.Error = e.GetExceptionDetails();
            }

            // When no branch set Status or Error, the response comes back with whatever defaults
            // ApiResponse has.
            return result;
        }

        /// <summary>
        /// Removes the configuration, all amenities and the image of one area. An AreaId of 0 skips
        /// all work. Unlike saving, there is no 403: for a non-superadmin every lookup filter
        /// requires the area to be in the accessible list, so records of an unreachable area do not
        /// satisfy the filters, and the response still carries no error.
        /// </summary>
        public ApiResponse DeleteAreaSpaceConfiguration(long AreaId, AccessToken DecryptedAccessToken)
        {
            ApiResponse result = new ApiResponse();

            try
            {
                // Same access scoping as in saving: branches of the token's company that the token
                // lists, then every area in them.
                List<long> accessibleBranchIdList = _retailCamControlPanelContext.Ffbranches.Where(w =>
                                                             w.CompanyId == DecryptedAccessToken.CompanyID
                                                             && (Utility.AccessibleBranchIds(DecryptedAccessToken).Contains(w.Id))
                                                         ).Select(s => s.Id).ToList();
                List<long> accessibleAreaIdList = _retailCamControlPanelContext.Ffareas.Where(w =>
                                                             accessibleBranchIdList.Contains(w.BranchId)
                                                         ).Select(s => s.Id).ToList();

                if (AreaId != 0)
                {
                    AreaSpaceConfigurations areaSpaceConfigurations = new AreaSpaceConfigurations();
                    List<AreaSpaceAmenities> areaSpaceAmenitiesExisting = new List<AreaSpaceAmenities>();
                    List<AreaSpaceAmenities> areaSpaceAmenitiesDelete = new List<AreaSpaceAmenities>();
                    List<AreaSpaceAmenities> areaSpaceAmenitiesInsert = new List<AreaSpaceAmenities>();
                    AreaSpaceImages areaSpaceImages = new AreaSpaceImages();

                    if (DecryptedAccessToken.Role != "superadmin")
                    {
                        // The accessible-area condition is part of each filter here, taking the
                        // place of the explicit 403 check used in saving.
                        areaSpaceConfigurations = areaSpaceConfigurationsService.GetAreaSpaceConfiguration(s => accessibleAreaIdList.Contains(s.AreaId) && s.AreaId == AreaId);
                        areaSpaceAmenitiesExisting = areaSpaceAmenitiesService.GetAreaSpaceAmenities(s => accessibleAreaIdList.Contains(s.AreaId) && s.AreaId == AreaId).ToList();
                        areaSpaceImages = areaSpaceImagesService.GetAreaSpaceImage(s => accessibleAreaIdList.Contains(s.AreaId) && s.AreaId == AreaId);
                    }
                    else
                    {
                        // Superadmins match by AreaId alone.
                        areaSpaceConfigurations = areaSpaceConfigurationsService.GetAreaSpaceConfiguration(s => s.AreaId == AreaId);
                        areaSpaceAmenitiesExisting = areaSpaceAmenitiesService.GetAreaSpaceAmenities(s => s.AreaId == AreaId).ToList();
                        areaSpaceImages = areaSpaceImagesService.GetAreaSpaceImage(s => s.AreaId == AreaId);
                    }

                    // Each kind of record is checked and deleted on its own, so a missing
                    // configuration does not stop the amenities or the image from being removed.
                    if (areaSpaceConfigurations != null)
                    {
                        areaSpaceConfigurationsService.DeleteAreaSpaceConfigurations(areaSpaceConfigurations);
                    }

                    if (areaSpaceAmenitiesExisting.Count() > 0)
                    {
                        // Deletes every stored amenity of the area in one call.
                        areaSpaceAmenitiesService.DeleteAreaSpaceAmenitiesList(areaSpaceAmenitiesExisting);
                    }

                    if (areaSpaceImages != null)
                    {
                        areaSpaceImagesService.DeleteAreaSpaceImages(areaSpaceImages);
                    }
                }

            }

            catch (Exception e)
            {
                result.Status = 500;
                result.Error += e.ToString();
            }

            return result;
        }
    }
}
