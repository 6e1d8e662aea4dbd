/*
 * Declares branch lookups that take a caller-supplied LINQ expression over Ffbranches rows.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DataManagerAPI.Models;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.Services;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;

namespace DataManagerAPI.Service
{
    public interface IFfBranchService
    {
        /// <summary>
        /// Taking an Expression rather than a plain delegate lets a query provider such as Entity
        /// Framework translate the predicate.
        /// </summary>
        Databases.RetailCamControlPanel.Ffbranches GetBranch(Expression<Func<Databases.RetailCamControlPanel.Ffbranches, bool>> where);
        List<Databases.RetailCamControlPanel.Ffbranches> GetBranches(Expression<Func<Databases.RetailCamControlPanel.Ffbranches, bool>> where);
    }
}
