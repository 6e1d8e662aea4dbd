/*
 * Fetches UserGroupsEmails rows from the injected RetailCamControlPanelContext that satisfy a
 * predicate passed in by the caller and returns them as a list.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
    public class UserGroupsEmailService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public UserGroupsEmailService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public List<UserGroupsEmails> GetUserGroupsEmail(Expression<Func<UserGroupsEmails, bool>> where)
        {
            List<UserGroupsEmails> UserGroup = new List<UserGroupsEmails>();
            // Because the predicate is an expression tree, the provider can translate it into its
            // own query; ToList runs it at once, giving an empty list when no row matches.
            UserGroup = retailCamControlPanelContext.UserGroupsEmails.Where(where).ToList();
            return UserGroup;
        }
    }
}
