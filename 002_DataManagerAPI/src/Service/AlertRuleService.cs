/*
 * Returns alert rules from the control-panel database that match a predicate supplied by the
 * caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;


namespace DataManagerAPI.Service
{
    public class AlertRuleService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public AlertRuleService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        /// <summary>
        /// The expression goes to Where on the AlertRules set and is evaluated by the query
        /// provider. When nothing matches, the result is an empty list.
        /// </summary>
        public List<AlertRules> GetAlertRule(Expression<Func<AlertRules, bool>> where)
        {
            List<AlertRules> result = new List<AlertRules>();
            result = retailCamControlPanelContext.AlertRules.Where(where).ToList();
            return result;
        }

    }
}
