/*
 * Loads one company's support contract subscription on a server into plain properties when
 * constructed, and throws when the company has none.
 */
using System;
using System.Linq;
using FensaTix.Repository.RetailCamControlPanel;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// The latest support contract subscription of a company of a server.
    /// </summary>
    public class CompanySupportContractSubscription
    {
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public long PlanId { get; set; }
        public DateTime? StartedUtcDateTime { get; set; }
        public DateTime? EndedUtcDateTime { get; set; }

        public CompanySupportContractSubscription(string serverGuid, long companyId)
        {
            // Of all the company's subscriptions on this server, the one with the latest start
            // time is taken.
            var subscription = new RCCP_CompanySupportContractSubscriptionsRepository()
                .GetWhere(w => w.ServerGuid == serverGuid && w.CompanyId == companyId)
                .OrderByDescending(o => o.StartedUtcDateTime).FirstOrDefault();
            // A company with no subscription row cannot be built.
            if (subscription == null) { throw new Exception("Subscription not found"); }
            ServerGuid = subscription.ServerGuid;
            CompanyId = subscription.CompanyId;
            PlanId = subscription.PlanId;
            StartedUtcDateTime = subscription.StartedUtcDateTime;
            EndedUtcDateTime = subscription.EndedUtcDateTime;
        }
    }
}
