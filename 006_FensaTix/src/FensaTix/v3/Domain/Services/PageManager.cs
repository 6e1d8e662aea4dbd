/*
 * Pages are a fixed list kept in code, while grants are PageAccesses rows keyed by company or by
 * user, plus a page id. Reads map the stored page ids back onto the catalogue, so an id that is
 * not in it is dropped. Company and user writes share SetAccessiblePages: it checks the add list
 * against the catalogue, deletes the rows being removed, then creates the missing grants. The
 * two-argument company overload turns a full wanted list into adds and removes by comparing it
 * with the stored grants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.Repository;
using FensaTix.Utility;
using FensaTix.v3.Domain.Objects;

namespace FensaTix.v3.Domain.Services
{
    /// <summary>
    /// The pages of the control panel (an in-code catalogue) and the pages granted to each company and user.
    /// </summary>
    public class PageManager
    {
        /// <summary>
        /// The kind of business of a company (CompanySettings.AccType).
        /// </summary>
        public enum Industry
        {
            Retail = 0,
            Workspace = 1,
            Transport = 2,
            Facility = 3,
        }

        /// <summary>
        /// The values are read from the enum, so pages given AllIndustries cover every member of
        /// Industry.
        /// </summary>
        private static readonly Industry[] AllIndustries = (Industry[])Enum.GetValues(typeof(Industry));

        /// <summary>
        /// The order of this list is the order in which ToPages returns pages, whatever order the
        /// grants were stored in.
        /// </summary>
        public static IEnumerable<SimplePage> Pages { get; } = new List<SimplePage>
        {
            new SimplePage("dashboard", "Dashboard", "dashboard", AllIndustries, 1, true),
            new SimplePage("site", "Sites", "site", AllIndustries, 2, false),
            new SimplePage("device", "Devices", "device", AllIndustries, 3, false),
            new SimplePage("report", "Reports", "report", AllIndustries, 4, false),
            new SimplePage("user", "Users", "user", AllIndustries, null, false),
            new SimplePage("workspace", "Workspace booking", "workspace", new[] { Industry.Workspace }, null, false),
            new SimplePage("bus", "Bus", "bus", new[] { Industry.Transport }, null, false),
            new SimplePage("washroom", "Washroom", "washroom", new[] { Industry.Facility }, null, false),
        };

        private readonly PageRepository _pageRepository = new PageRepository();

        /// <summary>
        /// The pages granted to the user of the access token.
        /// </summary>
        public IEnumerable<Page> GetAccessiblePages(string encryptedAccessToken)
        {
            var token = TORTELIOUtility.DecryptAToken(encryptedAccessToken) ?? throw new Exception("Invalid access token");
            // The user comes from the token's UserID only; company grants are not consulted here.
            return GetUserAccessiblePages(new User(token.UserID));
        }

        public object GetCompanyAccessiblePages(long companyId)
        {
            return ToPages(_pageRepository.GetWhere(w => w.CompanyId == companyId).Select(s => s.PageId));
        }

        /// <summary>
        /// Grants the company exactly these pages.
        /// </summary>
        public void SetCompanyAccessiblePages(long companyId, IEnumerable<string> pageIds)
        {
            var current = _pageRepository.GetWhere(w => w.CompanyId == companyId).Select(s => s.PageId).ToList();
            // Set differences give the change. Stored {site, report} with wanted {site, device}
            // adds device and removes report, and a null list removes every grant.
            SetCompanyAccessiblePages(companyId, (pageIds ?? Enumerable.Empty<string>()).Except(current).ToList(), current.Except(pageIds ?? Enumerable.Empty<string>()).ToList());
        }

        public void SetCompanyAccessiblePages(long companyId, IEnumerable<string> pageIdsToAdd, IEnumerable<string> pageIdsToRemove)
        {
            SetAccessiblePages(w => w.CompanyId == companyId, pageId => new PageAccesses { CompanyId = companyId, PageId = pageId }, pageIdsToAdd, pageIdsToRemove);
        }

        public IEnumerable<Page> GetUserAccessiblePages(User user)
        {
            return ToPages(_pageRepository.GetWhere(w => w.UserId == user.Id).Select(s => s.PageId));
        }

        public void SetUserAccessiblePages(User user, IEnumerable<string> grantedPageIds, IEnumerable<string> revokedPageIds)
        {
            SetAccessiblePages(w => w.UserId == user.Id, pageId => new PageAccesses { UserId = user.Id, PageId = pageId }, grantedPageIds, revokedPageIds);
        }

        private void SetAccessiblePages(Func<PageAccesses, bool> owner, Func<string, PageAccesses> grant, IEnumerable<string> pageIdsToAdd, IEnumerable<string> pageIdsToRemove)
        {
            // Duplicates are dropped and every id must be in the catalogue, so one unknown id
            // refuses the whole call before anything is deleted.
            List<string> toAdd = (pageIdsToAdd ?? Enumerable.Empty<string>()).Distinct().ToList();
            string unknown = toAdd.FirstOrDefault(id => !Pages.Any(page => page.Id == id));
            if (unknown != null)
            {
                throw new Exception("Page not found: " + unknown);
            }
            // All grant rows are loaded and then filtered in memory, because the owner predicate
            // is a delegate rather than an expression.
            List<PageAccesses> current = _pageRepository.GetAll().Where(owner).ToList();
            // Ids to remove are not checked against the catalogue; an id with no grant deletes
            // nothing.
            List<string> toRemove = (pageIdsToRemove ?? Enumerable.Empty<string>()).ToList();
            _pageRepository.DeleteRange(current.Where(access => toRemove.Contains(access.PageId)));
            // Deletion runs first, but toAdd is compared with the rows loaded before it. An id
            // that is in both lists and was already granted therefore ends up removed.
            _pageRepository.CreateRange(toAdd.Where(id => !current.Any(access => access.PageId == id)).Select(grant));
        }

        private static List<Page> ToPages(IEnumerable<string> pageIds)
        {
            List<string> ids = pageIds.ToList();
            // Each Page is a new copy of the catalogue entry's Id, Name and Permission; Industries
            // and the v8 id are not carried over.
            return Pages.Where(page => ids.Contains(page.Id)).Select(page => new Page { Id = page.Id, Name = page.Name, Permission = page.Permission }).ToList();
        }
    }

    /// <summary>
    /// A page of the catalogue: the industries it serves and, where it has one, the page of the v8 layout it replaces.
    /// </summary>
    public class SimplePage
    {
        public string Id { get; }
        public string Name { get; }
        public string Permission { get; }
        public IEnumerable<PageManager.Industry> Industries { get; }
        public long? V8PageId { get; }
        public bool IsVisibleToAllUsers { get; }

        public SimplePage(string id, string name, string permission, IEnumerable<PageManager.Industry> industries, long? v8PageId, bool isVisibleToAllUsers)
        {
            Id = id;
            Name = name;
            Permission = permission;
            Industries = industries;
            V8PageId = v8PageId;
            IsVisibleToAllUsers = isVisibleToAllUsers;
        }

        /// <summary>
        /// True when the page is granted to the company.
        /// </summary>
        public bool IsVisibleToCompany(long companyId)
        {
            // Only company grants count: a user grant for the page doesn't make it visible here,
            // and IsVisibleToAllUsers isn't consulted.
            return new PageRepository().GetOne(w => w.CompanyId == companyId && w.PageId == Id) != null;
        }
    }
}
