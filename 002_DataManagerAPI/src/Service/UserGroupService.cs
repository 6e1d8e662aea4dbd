/*
 * Queries the UserGroups set of the injected RetailCamControlPanelContext with a caller-supplied
 * filter and returns the matching rows as a list.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
   public class UserGroupService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public UserGroupService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public List<UserGroups> GetUserGroup(Expression<Func<UserGroups, bool>> where)
        {
            List<UserGroups> UserGroup = new List<UserGroups>();
            // The filter stays an expression tree for the provider to translate; ToList executes
            // the query now and returns an empty list when nothing matches.
            UserGroup = retailCamControlPanelContext.UserGroups.Where(where).ToList();
            return UserGroup;
        }
    }
}
