using System;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DevExtreme.AspNet.Mvc;
using System.Collections.Generic;
using FensaTix.Repository;
using FensaTix.Repository.CentralServerControl;
using VelbeMex.ImportRuleViewModel;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// A company of a server, as the central server control database lists it, with its contacts and recipient
    /// groups (CentralContactControl) and the rows that move it to another server (EntityData).
    /// </summary>
    public class Company : CentralContactControl
    {
        public string ServerGuid { get; set; }
        public long Id { get; set; }
        public string Name { get; set; }
        public long ResellerId { get; set; }
        public bool IsDeactivated { get; set; }

        public Company(string serverGuid, long id)
        {
            AllServerCompanies company = new CSC_AllServerCompaniesRepository()
                .GetOne(w => w.ServerGuid == serverGuid && w.CompanyId == id);
            if (company == null) { throw new Exception("Company not found"); }
            ServerGuid = company.ServerGuid;
            Id = company.CompanyId;
            Name = company.CompanyName;
            ResellerId = company.ResellerId;
            IsDeactivated = company.IsDeactivated;
        }

        /// <summary>
        /// The company's row (Info) and its settings row (Data) on this server, as an import elsewhere takes them.
        /// </summary>
        public EntityData EntityData => new EntityData
        {
            Info = new CompanyRepository().GetOne(c => c.Id == Id),
            Data = new CompanySettingRepository().GetOne(Id)
        };

        public IEnumerable<RecipientGroupListModel> GetSelectedRecipientGroup(DataSourceLoadOptions loadOptions, out int totalCount, string aToken = null)
        {
            return GetSelectedRecipientGroupUser(loadOptions, out totalCount, aToken);
        }

        public IEnumerable<RecipientGroupActionLogModel> GetRecipientGroupActionLog(DataSourceLoadOptions loadOptions, out int totalCount, string aToken = null)
        {
            return GetSelectedRecipientGroupActionLog(loadOptions, out totalCount, aToken);
        }
    }
}
