/*
 * Reads rule action rows from the control panel database context passed to the constructor,
 * keeping only those that match a predicate built by the caller.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
    public class RuleActionService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        public RuleActionService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public List<RuleActions> GetRuleAction(Expression<Func<RuleActions, bool>> where)
        {
            List<RuleActions> result = new List<RuleActions>();

            // Where runs on the context set itself, so the predicate is translated by the query
            // provider, and ToList runs it at once.
            result = retailCamControlPanelContext.RuleActions.Where(where).ToList();

            return result;
        }
    }
}
