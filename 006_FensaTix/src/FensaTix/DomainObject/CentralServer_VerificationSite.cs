/*
 * Loads one site's verification details row by server guid and branch id, and writes every field
 * change straight back to the database. Create is the only way to get an instance, and it does the
 * lookup once. Each Update method sets one field and then upserts the whole row, so every call is
 * one database write. A field set earlier through the same object is written again with each later
 * save.
 */
using System;
using FensaTix.Database.Workspace;
using FensaTix.Repository.Workspace;

namespace FensaTix.DomainObject
{
    /// <summary>
    /// A site (branch) of a server under verification, kept in its Workspace SiteVerificationDetails row; each update
    /// saves the row at once (made on the first update when the site has none).
    /// </summary>
    public class CentralServer_VerificationSite
    {
        private readonly Workspace_SiteVerificationDetailsRepository repository = new Workspace_SiteVerificationDetailsRepository();
        private readonly SiteVerificationDetails details;

        private CentralServer_VerificationSite(long siteId, string serverGuid)
        {
            // When no row matches, an unsaved entity holding only the guid and branch id is kept.
            // The first Save inserts it, so an object that is created but never updated writes
            // nothing.
            details = repository.GetOne(w => w.ServerGuid == serverGuid && w.BranchId == siteId)
                ?? new SiteVerificationDetails { ServerGuid = serverGuid, BranchId = siteId };
        }

        public static CentralServer_VerificationSite Create(long siteId, string serverGuid)
        {
            return new CentralServer_VerificationSite(siteId, serverGuid);
        }

        public void UpdateLastTunedDateTime(DateTime lastTunedDateTime)
        {
            details.SiteLastTunedDateTime = lastTunedDateTime;
            Save();
        }

        public void UpdateReadinessForSiteQc(bool isReady)
        {
            details.IsReadyForSiteQc = isReady;
            Save();
        }

        public void UpdateSiteQCDone(bool isDone)
        {
            details.IsSiteQcDone = isDone;
            Save();
        }

        public void UpdateLastCertifiedDateTime(DateTime lastCertifiedDateTime)
        {
            details.SiteLastCertifiedDateTime = lastCertifiedDateTime;
            Save();
        }

        public void UpdateCertifiedBy(long userId)
        {
            details.CertifiedBy = userId;
            Save();
        }

        public void UpdateSiteInOutAccuracy(double accuracy)
        {
            details.SiteInOutAccuracy = accuracy;
            Save();
        }

        public void UpdateSiteInOutDiscrepancy(double discrepancy)
        {
            details.SiteInOutDiscrepancy = discrepancy;
            Save();
        }

        /// <summary>
        /// Shared by all the Update methods; it passes the same entity each time, so the row always
        /// reflects every change made through this object.
        /// </summary>
        private void Save()
        {
            repository.Upsert(details);
        }
    }
}
