/*
 * Thin pass-through to RecipientGroup for grid data. Each method builds a RecipientGroup for the
 * given Id and returns one of its queries: selected users, available users or the action log. The
 * query is shaped by the DevExtreme load options, the total row count comes back through the out
 * parameter, and the optional token is passed on unchanged.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FensaTix.Domain.Service
{
    public class ContactManager
    {

        public ContactManager()
        {
        }

        /// <summary>
        /// A fresh RecipientGroup is built on every call, so nothing is cached between requests for
        /// the same Id.
        /// </summary>
        public IEnumerable<FensaTix.v3.Domain.Objects.RecipientGroupListModel> GetSelectedRecipientGroupUser(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, long Id, string aToken = null)
        {
            FensaTix.v3.Domain.Objects.RecipientGroup recipientGroup = new FensaTix.v3.Domain.Objects.RecipientGroup(Id);
            return recipientGroup.GetSelectedRecipientGroupUser(loadOptions, out totalCount, aToken);
        }

        public IEnumerable<FensaTix.v3.Domain.Objects.RecipientAvailableModel> GetRecipientGroupAvailableUser(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, long Id, string aToken = null)
        {
            FensaTix.v3.Domain.Objects.RecipientGroup recipientGroup = new FensaTix.v3.Domain.Objects.RecipientGroup(Id);
            return recipientGroup.GetRecipientGroupAvailableUser(loadOptions, out totalCount, aToken);
        }

        public IEnumerable<FensaTix.v3.Domain.Objects.RecipientGroupActionLogModel> GetSelectedRecipientGroupActionLog(DevExtreme.AspNet.Mvc.DataSourceLoadOptions loadOptions, out int totalCount, long Id, string aToken = null)
        {
            FensaTix.v3.Domain.Objects.RecipientGroup recipientGroup = new FensaTix.v3.Domain.Objects.RecipientGroup(Id);
            return recipientGroup.GetSelectedRecipientGroupActionLog(loadOptions, out totalCount, aToken);
        }
    }
}
