/*
 * Reads Ffbranches rows through a RetailCamControlPanelContext the service creates for itself,
 * returning either the first row matching a caller's predicate or every matching row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Service
{
    /// <summary>
    /// Branch lookups on the RetailCamControlPanel database.
    /// </summary>
    public class FfBranchService : IFfBranchService
    {
        private readonly RetailCamControlPanelContext retailCamControlPanelContext;

        public FfBranchService()
        {
            retailCamControlPanelContext = new RetailCamControlPanelContext();
        }

        public Ffbranches GetBranch(Expression<Func<Ffbranches, bool>> where)
        {
            // Yields null when no row matches; since no ordering is applied, which matching row
            // counts as first is left to the database.
            return retailCamControlPanelContext.Ffbranches.Where(where).FirstOrDefault();
        }

        public List<Ffbranches> GetBranches(Expression<Func<Ffbranches, bool>> where)
        {
            return retailCamControlPanelContext.Ffbranches.Where(where).ToList();
        }
    }
}
