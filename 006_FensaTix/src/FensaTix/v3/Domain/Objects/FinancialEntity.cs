/*
 * Loads one financial entity row by its id into plain properties when constructed.
 */
using System;
using FensaTix.Repository.Billing;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A financial entity (a billed company of a server) by its id.
    /// </summary>
    public class FinancialEntity
    {
        public long Id { get; set; }
        public long ResellerId { get; set; }
        public long CompanyId { get; set; }
        public string ServerGuid { get; set; }
        public long OdooPartnerId { get; set; }

        public FinancialEntity(long id)
        {
            // Throws when no row has this id, so a built object always holds a stored row's
            // values.
            var financialEntity = new FinancialEntitiesRepository().GetOne(w => w.Id == id);
            if (financialEntity == null) { throw new Exception("Financial entity not found"); }
            Id = financialEntity.Id;
            ResellerId = financialEntity.ResellerId;
            CompanyId = financialEntity.CompanyId;
            ServerGuid = financialEntity.ServerGuid;
            OdooPartnerId = financialEntity.OdooPartnerId;
        }
    }
}
