/*
 * Reads rule trigger condition rows from the control panel database context given to the
 * constructor, filtered by a caller-built expression.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
    public class RuleTriggerConditionService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;
        public RuleTriggerConditionService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public List<RuleTriggerConditions> GetRuleTriggerCondition(Expression<Func<RuleTriggerConditions, bool>> where)
        {
            List<RuleTriggerConditions> result = new List<RuleTriggerConditions>();
            
            // Because the expression tree goes to the query provider, it can use only what the
            // provider can translate; when no row matches, ToList returns an empty list.
            result = retailCamControlPanelContext.RuleTriggerConditions.Where(where).ToList();

            return result;
        }
    }
}
