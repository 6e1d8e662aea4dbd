/*
 * Resolves an encrypted access token string to its company and returns that company's app
 * instances. The string overload decrypts through GetAccessToken, rejects a null result, then
 * delegates to the overload that filters the repository by CompanyID.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.DomainObject;
using FensaTix.Repository.RetailCamControlPanel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using AccessToken = DataManagerAPI.ViewModels.AccessToken;
using System;
using System.Collections.Generic;

namespace FensaTix.v3.Domain.Services
{
    public class AppManager
    {
        private readonly RCCP_AppInstanceRepository _appInstanceRepository;
        public AppManager()
        {
            _appInstanceRepository = new RCCP_AppInstanceRepository();
        }
        public IEnumerable<AppInstances> GetAccessibleApps(string encryptedAccessToken)
        {
            var accessToken = GetAccessToken(encryptedAccessToken);
            // A token that fails to decrypt to an object stops here with a generic exception,
            // before any query runs.
            if (accessToken == null) throw new Exception("Invalid access token");
            return GetAccessibleApps(accessToken);
        }

        public IEnumerable<AppInstances> GetAccessibleApps(AccessToken accessToken)
        {
            var query = _appInstanceRepository.GetWhere(entity => entity.CompanyId == accessToken.CompanyID);
            return query;
        }

        private AccessToken GetAccessToken(string encryptedAccessToken)
        {
            // Decryption is left wholly to TORTELIOUtility, and its result, null included, is
            // returned unchanged.
            return TORTELIOUtility.DecryptHexAccessToken("", encryptedAccessToken,"");
        }
    }
}
