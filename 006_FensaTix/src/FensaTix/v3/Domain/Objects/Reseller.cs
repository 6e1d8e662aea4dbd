/*
 * Builds a reseller from an id: id 0 gives a fixed built-in FensaTix entry with placeholder
 * references, and any other id is read from the reseller portal's company records.
 */
using FensaTix.Database.ResellerPortal;
using FensaTix.Repository.ResellerPortal;
using FensaTix.Utility;
using System;
using System.Linq;

namespace FensaTix.v3.Domain.Objects
{
    public class Reseller
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long? OdooPartnerId { get; set; }
        public string SageReferenceId { get; set; }
        public bool IsDeleted { get; set; }
        public Reseller(long id)
        {
            var repo = new ResellerPortal_CompaniesRepository();
            Companies info = new Companies();
            // Id 0 never reaches the repository; for example new Reseller(0) gives Name
            // "FensaTix", OdooPartnerId 0 and SageReferenceId "-".
            if (id == 0)
            {
                this.Id = 0;
                this.Name = "FensaTix";
                this.OdooPartnerId = 0;
                this.SageReferenceId = "-";
                this.IsDeleted = false;
            }
            else
            {
                // FirstOrDefault yields null when no company has this id, and the next line's
                // check throws before any field is read.
                info = repo.GetWhere(w => w.Id == id).FirstOrDefault();
                if (info.IsNullOrEmpty()) { throw new Exception("Reseller not found"); }
                this.Id = info.Id;
                this.Name = info.CompanyName;
                this.OdooPartnerId = info.OdooPartnerId;
                this.SageReferenceId = info.SageReferenceId;
                this.IsDeleted = info.IsDeleted;
            }




        }
    }
}
