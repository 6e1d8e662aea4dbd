/*
 * Serves company-level queries and settings changes, and each method builds its own repositories
 * or domain objects per call. The four list queries decrypt an optional access token into a server
 * GUID and company id, build a Company from them and delegate to it. Account, support contract and
 * plan lookups read central server, reseller portal and control panel repositories and shape the
 * rows into response models. The wifi updates share one settings repository and the
 * companySettings field: each branch loads the company's settings, sets flags and upserts them.
 * Announcement messages are read or written as one row per company, keyed by company id.
 */
using FensaTix.Database;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.TORTELIOEnum;
using FensaTix.Repository;
using FensaTix.Repository.CentralServerControl;
using FensaTix.Repository.ResellerPortal;
using FensaTix.Repository.RetailCamControlPanel;
using Microsoft.EntityFrameworkCore.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using FensaTix.Domain.Services;
using VelbeMex.Enums;
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using AccessToken = DataManagerAPI.ViewModels.AccessToken;
using FensaTix.v3.Domain.Objects;

namespace FensaTix.Domain.Services
{
    public class CompanyManager
    {
        /// <summary>
        /// Created once in the constructor and shared by UpdateWifi and UpdateWifiCounting, so both
        /// write through the same repository instance.
        /// </summary>
        private readonly CompanySettingRepository _companySettingRepository;
        /// <summary>
        /// Every wifi branch that writes replaces this placeholder with a fresh GetOne result
        /// before changing it. The field belongs to the instance, so calls on one shared
        /// CompanyManager overwrite each other's value.
        /// </summary>
        CompanySettings companySettings = new CompanySettings();

        public CompanyManager()
        {
            _companySettingRepository = new CompanySettingRepository();
        }

        public void RemoveSite(long companyId, long siteId)
        {
        }

        /// <summary>
        /// With no token, or a token that decrypts to null, the query runs with an empty server
        /// GUID and company id 0. The raw token still goes on to Company, and totalCount is
        /// whatever that call sets.
        /// </summary>
        public IEnumerable<RecipientGroupListModel> GetSelectedRecipientGroup(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, String aToken = null)
        {
            string ServerGuid = "";
            long companyId = 0;

            if (aToken != null)
            {
                AccessToken decryptedAToken = TORTELIOUtility.DecryptAToken(aToken);
                if (decryptedAToken != null)
                {
                    ServerGuid = decryptedAToken.ServerGUID;
                    companyId = decryptedAToken.CompanyID;
                }
            }

            Company company = new Company(ServerGuid, companyId);
            return company.GetSelectedRecipientGroup(loadOptions, out totalCount, aToken);
        }

        /// <summary>
        /// Uses the same token handling and fallback as GetSelectedRecipientGroup, then delegates
        /// the action log query to Company.
        /// </summary>
        public IEnumerable<RecipientGroupActionLogModel> GetRecipientGroupActionLog(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, String aToken = null)
        {
            string ServerGuid = "";
            long companyId = 0;

            if (aToken != null)
            {
                AccessToken decryptedAToken = TORTELIOUtility.DecryptAToken(aToken);
                if (decryptedAToken != null)
                {
                    ServerGuid = decryptedAToken.ServerGUID;
                    companyId = decryptedAToken.CompanyID;
                }
            }

            Company company = new Company(ServerGuid, companyId);
            return company.GetRecipientGroupActionLog(loadOptions, out totalCount, aToken);
        }

        /// <summary>
        /// Uses the same token handling and fallback as GetSelectedRecipientGroup, then delegates
        /// the contact group query to Company.
        /// </summary>
        public IEnumerable<RecipientContactGroupModel> GetRecipientContactGroup(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, String aToken = null)
        {
            string ServerGuid = "";
            long companyId = 0;

            if (aToken != null)
            {
                AccessToken decryptedAToken = TORTELIOUtility.DecryptAToken(aToken);
                if (decryptedAToken != null)
                {
                    ServerGuid = decryptedAToken.ServerGUID;
                    companyId = decryptedAToken.CompanyID;
                }
            }

            Company company = new Company(ServerGuid, companyId);
            return company.GetRecipientContactGroup(loadOptions, out totalCount, aToken);
        }

        /// <summary>
        /// Uses the same token handling and fallback as GetSelectedRecipientGroup, then delegates
        /// the user list query to Company.
        /// </summary>
        public IEnumerable<UserListModel> GetCompanyV9Users(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, String aToken = null)
        {
            string ServerGuid = "";
            long companyId = 0;

            if (aToken != null)
            {
                AccessToken decryptedAToken = TORTELIOUtility.DecryptAToken(aToken);
                if (decryptedAToken != null)
                {
                    ServerGuid = decryptedAToken.ServerGUID;
                    companyId = decryptedAToken.CompanyID;
                }
            }

            Company company = new Company(ServerGuid, companyId);
            return company.GetCompanyV9Users(loadOptions, out totalCount, aToken);
        }

        /// <summary>
        /// Reads the company row by server GUID and company id, fills in the reseller name, then
        /// reads the server row. Either lookup that finds nothing throws, so a caller gets a
        /// complete result or an exception, never a partial one.
        /// </summary>
        public CompanyAccountInfo GetCompanyAccount(CompanyAccountPayload payload)
        {
            CompanyAccountInfo resp = new CompanyAccountInfo();
            CSC_AllServerCompaniesRepository csc_AllServerCompaniesRepository = new CSC_AllServerCompaniesRepository();
            CSC_FfserversRepository cSC_FfserversRepository = new CSC_FfserversRepository();
            ResellerPortal_CompaniesRepository resellerPortal_CompaniesRepository = new ResellerPortal_CompaniesRepository();
            AllServerCompanies thisAllServerCompanies = csc_AllServerCompaniesRepository.GetWhere(w => w.ServerGuid == payload.ServerGuid && w.CompanyId == payload.CompanyId).FirstOrDefault();
            if (thisAllServerCompanies.IsNullOrEmpty()) { throw new Exception("Company not found"); }

            // This lookup also runs when ResellerId is 0, but its result is used only for a
            // non-zero id.
            FensaTix.Database.ResellerPortal.Companies existingResellerCompany = resellerPortal_CompaniesRepository.GetWhere(w => w.Id == thisAllServerCompanies.ResellerId).FirstOrDefault();

            resp.CompanyAccountInfo_Company = new CompanyAccountInfo_Company();
            resp.CompanyAccountInfo_Server = new CompanyAccountInfo_Server();
            resp.CompanyAccountInfo_Company.ServerGuid = thisAllServerCompanies.ServerGuid;
            resp.CompanyAccountInfo_Company.CompanyName = thisAllServerCompanies.CompanyName;
            // Reseller id 0 means the company is sold directly and shows "FensaTix"; a reseller id
            // with no matching reseller row shows "-".
            resp.CompanyAccountInfo_Company.ResellerName = thisAllServerCompanies.ResellerId == 0 ? "FensaTix" : !existingResellerCompany.IsNullOrEmpty() ? existingResellerCompany.CompanyName : "-";
            // Active is the inverse of IsDeactivated, so true here means the company is active.
            resp.CompanyAccountInfo_Company.Active = !thisAllServerCompanies.IsDeactivated;

            // The server is matched on the payload's ServerGuid alone, and the company fields
            // above are already filled when this can throw.
            var ffServer = cSC_FfserversRepository.GetWhere(w => w.ServerGuid == payload.ServerGuid).FirstOrDefault();
            if (ffServer.IsNullOrEmpty()) { throw new Exception("Server not found"); }
            resp.CompanyAccountInfo_Server.ServerName = ffServer.ServerName;
            resp.CompanyAccountInfo_Server.ServerAddress = ffServer.ServerAddress;

            return resp;
        }

        /// <summary>
        /// A subscription counts as current when it has a start time and either no end time or an
        /// end time before the fixed cut-off in endDateTimeComparison. For example, a row ending at
        /// DateTime.MinValue is still current, while a row with a recent end time is skipped. Only
        /// the first match is used.
        /// </summary>
        public CompanySupportContractInfo GetCompanySupportContractSubscription(CompanySupportContractSubscriptionPayload payload)
        {
            CompanySupportContractInfo resp = new CompanySupportContractInfo();
            RCCP_CompanySupportContractSubscriptionsRepository rccp_companySupportContractSubscriptions = new RCCP_CompanySupportContractSubscriptionsRepository();

            DateTime endDateTimeComparison = new DateTime(2000, 01, 01);
            var existingCompanySupportContractSubscriptions = rccp_companySupportContractSubscriptions.GetWhere(w => w.ServerGuid == payload.ServerGuid && w.CompanyId == payload.CompanyId && w.StartedUtcDateTime != null && (w.EndedUtcDateTime == null || w.EndedUtcDateTime < endDateTimeComparison)).FirstOrDefault();
            // Subscription is true exactly when a matching row was found, and PlanId falls back to
            // 0 when none was.
            Boolean subscription = !existingCompanySupportContractSubscriptions.IsNullOrEmpty() ? true : false;

            resp.CompanySupportContractInfo_Contract = new CompanySupportContractInfo_Contract();
            resp.CompanySupportContractInfo_Contract.Subscription = subscription;
            resp.CompanySupportContractInfo_Contract.PlanId = !existingCompanySupportContractSubscriptions.IsNullOrEmpty() ? existingCompanySupportContractSubscriptions.PlanId : 0;

            return resp;
        }

        public List<SupportServicePlans> GetCompanySupportServicePlan(CompanySupportServicePlanPayload payload)
        {
            List<SupportServicePlans> resp = new List<SupportServicePlans>();
            RCCP_SupportServicePlanRepository rccp_supportServicePlanRepository = new RCCP_SupportServicePlanRepository();

            // Returns the plans with CompanyId 0 from any server GUID, plus the plans tied to this
            // exact server and company. For example, a payload of (G, 5) gets every CompanyId 0
            // plan and the plans stored for (G, 5).
            resp = rccp_supportServicePlanRepository.GetWhere(w => w.CompanyId == 0 || (w.ServerGuid == payload.ServerGuid && w.CompanyId == payload.CompanyId));

            return resp;
        }

        /// <summary>
        /// Returns a new Company built from the two keys and does no repository lookup of its own.
        /// </summary>
        public v3.Domain.Objects.Company GetCompany(String serverGuid, long id)
        {
            var company = new v3.Domain.Objects.Company(serverGuid, id);
            return company;
        }

        /// <summary>
        /// Returns a new subscription object built from the two keys and does no lookup here.
        /// </summary>
        public CompanySupportContractSubscription GetCompanySupportContractSubscription(String ServerGuid, long CompanyId)
        {
            var companySupportContractSubscription = new CompanySupportContractSubscription(ServerGuid, CompanyId);
            return companySupportContractSubscription;
        }

        /// <summary>
        /// Maps a wifi choice onto two settings flags. DETECTFLOOR enables the module and shows the
        /// SSID, DETECTSHOPPER enables the module and hides the SSID, and NONE disables the module
        /// and hides the SSID. WIFICOUNTING leaves the settings untouched, and any other value
        /// throws "Invalid selection!".
        /// </summary>
        public void UpdateWifi(WifiVM wifiVM)
        {
            var companyId = wifiVM.CompanyId;
            var wifiType = wifiVM.Wifi;

            // Both values must pass the IsNullOrEmpty check before any settings are read;
            // otherwise the method throws without writing.
            if(!companyId.IsNullOrEmpty() && !wifiType.IsNullOrEmpty())
            {
                if (wifiType.Equals(Wifi.DETECTFLOOR))
                {
                    companySettings = _companySettingRepository.GetOne(companyId);
                    companySettings.DisabledWifiModule = false;
                    companySettings.HideDeviceSsid = false;
                    _companySettingRepository.Upsert(companySettings);
                }
                else if (wifiType.Equals(Wifi.DETECTSHOPPER))
                {
                    companySettings = _companySettingRepository.GetOne(companyId);
                    companySettings.DisabledWifiModule = false;
                    companySettings.HideDeviceSsid = true;
                    _companySettingRepository.Upsert(companySettings);
                }
                else if (wifiType.Equals(Wifi.NONE))
                {
                    companySettings = _companySettingRepository.GetOne(companyId);
                    companySettings.DisabledWifiModule = true;
                    companySettings.HideDeviceSsid = true;
                    _companySettingRepository.Upsert(companySettings);
                }
                else if(wifiType.Equals(Wifi.WIFICOUNTING))
                {
                }
                else
                {
                    throw new Exception("Invalid selection!");
                }
            } 
            else
            {
                throw new Exception("Value for CompanyId and WifiType is required!");
            }
        }

        /// <summary>
        /// Stores the inverse of the request: IsWifiCountingEnabled true saves DisabledWifiCounting
        /// false, and false saves true. Each path loads the current settings first, so other flags
        /// keep their stored values.
        /// </summary>
        public void UpdateWifiCounting(WifiCountingVM wifiCountingVM)
        {
            var companyId = wifiCountingVM.CompanyId;
            var isWifiCountingEnabled = wifiCountingVM.IsWifiCountingEnabled;

            if (!companyId.IsNullOrEmpty() && !isWifiCountingEnabled.IsNullOrEmpty())
            {
                if (isWifiCountingEnabled)
                {
                    companySettings = _companySettingRepository.GetOne(companyId);
                    companySettings.DisabledWifiCounting = false;
                    _companySettingRepository.Upsert(companySettings);
                }
                else
                {
                    companySettings = _companySettingRepository.GetOne(companyId);
                    companySettings.DisabledWifiCounting = true;
                    _companySettingRepository.Upsert(companySettings);
                }
            }
            else
            {
                throw new Exception("Value for CompanyId and isWifiCountingEnabled is required!");
            }
        }

        /// <summary>
        /// Returns the message from the first row found for the company, or null when the company
        /// has none.
        /// </summary>
        public string GetAnnouncementMessage(long CompanyId)
        {
            AnnouncementMessageRepository announcementMessageRepository = new AnnouncementMessageRepository();
            AnnouncementMessages announcementMessage = announcementMessageRepository.GetWhere(x => x.CompanyId == CompanyId).FirstOrDefault();

            if (announcementMessage.IsNullOrEmpty())
            {
                return null;
            }

            return announcementMessage.Message;
        }

        /// <summary>
        /// Updates the company's first announcement row if one exists and creates a row otherwise.
        /// If a company has several rows, only the first one found is rewritten.
        /// </summary>
        public void UpdateAnnoucementMessage(AnnoucementMessagePayload payload)
        {
            AnnouncementMessageRepository announcementMessageRepository = new AnnouncementMessageRepository();
            AnnouncementMessages announcementMessage = announcementMessageRepository.GetWhere(x => x.CompanyId == payload.CompanyId).FirstOrDefault();

            if (announcementMessage != null)
            {
                // Copying the existing Id makes the update target the same row while the company
                // id and message are replaced.
                AnnouncementMessages newAnnouncementMessage = new AnnouncementMessages
                {
                    Id = announcementMessage.Id,
                    CompanyId = payload.CompanyId,
                    Message = payload.Message
                };

                announcementMessageRepository.Update(announcementMessage, newAnnouncementMessage);
            }
            else
            {
                // No Id is set here; the new row gets whatever Create assigns.
                AnnouncementMessages newAnnouncementMessage = new AnnouncementMessages
                {
                    CompanyId = payload.CompanyId,
                    Message = payload.Message
                };
                announcementMessageRepository.Create(newAnnouncementMessage);
            }
        }

    }
}
