/*
 * Reads UserDevices rows from the injected RetailCamControlPanelContext that match a
 * caller-supplied predicate and returns them as a list.
 */
using DataManagerAPI.Databases.RetailCamControlPanel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.Service
{
    public class UserDeviceService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public UserDeviceService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = retailCamControlPanelContext;
        }

        public List<UserDevices> GetUserDevice(Expression<Func<UserDevices, bool>> where)
        {
            List<UserDevices> UserDevices = new List<UserDevices>();
            // Passing an expression tree lets the query provider translate the filter; ToList runs
            // the query immediately, and no matches gives an empty list.
            UserDevices = retailCamControlPanelContext.UserDevices.Where(where).ToList();
            return UserDevices;
        }
    }
}
