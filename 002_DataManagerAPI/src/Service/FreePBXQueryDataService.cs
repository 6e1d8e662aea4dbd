/*
 * Loads device rows from the asterisk FreePBX database that match a caller-supplied filter and
 * returns them as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.FreePBX;

namespace DataManagerAPI.Service
{
    public class FreePBXQueryDataService
    {
        private readonly asteriskContext AsteriskContext;

        public FreePBXQueryDataService(asteriskContext AsteriskContext)
        {
            this.AsteriskContext = AsteriskContext;
        }

        public List<Devices> GetDeviceName(Expression<Func<Devices, bool>> predicate)
        {
            var devices = new List<Devices>();

            using (var context = new asteriskContext())
            {
                // ToList runs the query while the context is still open, so the rows are fully
                // loaded before the using block disposes the context.
                devices = context.Devices.Where(predicate).ToList();
            }

            return devices;
        }
    }
}
