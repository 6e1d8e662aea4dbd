/*
 * Moves companies and their users onto a new page-access layout in batches.
 * PatchUserPageAccessByCompany picks a window of non-deleted FensaTix companies ordered by id and
 * calls PatchCompanyPageAccess for each one. That method sets the company's accessible pages from
 * its industry, then calls PatchUserPageAccess, which recomputes each eligible user's granted and
 * revoked pages and sets ViewV9layout. Callers page through all companies by passing the returned
 * NextCompanyId back in as the next starting id. A user who fails is recorded with a reason and
 * the batch carries on.
 */
using FensaTix.Repository;
using FensaTix.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerAPI.Databases.RetailCamControlPanel;
using FensaTix.v3.Domain.Objects;

namespace FensaTix.v3.Domain.Services
{
    public class PageAccessManager
    {
        /// <summary>
        /// These repositories and managers are created once per PageAccessManager and shared by
        /// every call on it; the page and setting repositories are instead created inside the
        /// methods that use them.
        /// </summary>
        private readonly CompanyRepository _companyRepository = new CompanyRepository();
        private readonly UsersRepository _usersRepository = new UsersRepository();
        private readonly RoleManager _roleManager = new RoleManager();
        private readonly PageManager _pageManager = new PageManager();

        /// <summary>
        /// Per-user outcome of PatchUserPageAccess; SuccessCount and UnsuccessCount are set from
        /// the sizes of the id lists after the loop ends.
        /// </summary>
        public class PatchUserPageAccessResult
        {
            public int PatchCount { get; set; }
            public IEnumerable<long> UserIdsToPatch { get; set; }
            public int SuccessCount { get; set; }
            public IEnumerable<long> SuccessPatchUserIds { get; set; }
            public int UnsuccessCount { get; set; }
            public IEnumerable<long> UnsuccessPatchUserIds { get; set; }
            public IEnumerable<UnsuccessPatchUserDetail> UnsuccessPatchUserDetails { get; set; }
        }
        public class UnsuccessPatchUserDetail : PatchUserDetail
        {
            public string Reason { get; set; }
        }
        public class PatchUserDetail
        {
            public long UserId { get; set; }
            public string Username { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
        }

        public class PatchUserPageAccessByCompanyResult
        {
            /// <summary>
            /// Left null when the processed window reaches the last qualifying company, which tells
            /// the caller the run is finished.
            /// </summary>
            public long? NextCompanyId { get; set; }
            public List<PatchUserPageAccessByCompanyDetail> Companies { get; set; }
        }
        public class PatchUserPageAccessByCompanyDetail
        {
            public long CompanyId { get; set; }
            public string CompanyName { get; set; }
            public string CompanyCode { get; set; }
            public IEnumerable<PatchUserDetail> SuccessPatchUsers { get; set; }
            public IEnumerable<UnsuccessPatchUserDetail> UnsuccessPatchUsers { get; set; }
        }

        /// <summary>
        /// Example: qualifying company ids 3, 5, 8, 9 with startingCompanyId 5 and size 2 patches 5
        /// and 8 and returns NextCompanyId 9. If the starting id is not among the qualifying
        /// companies, SkipWhile skips everything and an empty result is returned.
        /// </summary>
        public PatchUserPageAccessByCompanyResult PatchUserPageAccessByCompany(long startingCompanyId, int size = 1)
        {
            if (startingCompanyId == 0)
                throw new Exception("This company is not supported");

            var result = new PatchUserPageAccessByCompanyResult()
            {
                Companies = new List<PatchUserPageAccessByCompanyDetail>()
            };
            var _companySettingRepository = new CompanySettingRepository();
            // The ordering by Id is what makes SkipWhile, Take and the next-company lookup give a
            // stable window across successive calls.
            var companies = _companyRepository.GetWhere(company => company.IsDeleted == false && company.FensaTix).OrderBy(company => company.Id);
            var companiesToPatch = companies
                .SkipWhile(company => company.Id != startingCompanyId)
                .Take(size)
                .ToList();
            if (companiesToPatch == null || companiesToPatch.Count() == 0)
                return result;

            var companyIdsToPatch = companiesToPatch.Select(company => company.Id);
            // Finds the company directly after the last one in this window, so it is the next
            // company even when the window is shorter than size.
            var nextCompany = companies
                .SkipWhile(company => company.Id != companiesToPatch.Last().Id)
                .Skip(1) // skip found company which we process above 
                .FirstOrDefault();

            foreach (var company in companiesToPatch)
            {
                var detailResult = PatchCompanyPageAccess(company);
                result.Companies.Add(detailResult);

                // The company-level ViewV9layout flag is set after its users are processed,
                // whether or not any of them failed.
                var companySetting = _companySettingRepository.GetOne(company.Id);
                if (companySetting != null)
                {
                    companySetting.ViewV9layout = true;
                    _companySettingRepository.Update(companySetting);
                }
            }

            if (nextCompany != null)
                result.NextCompanyId = nextCompany.Id;

            return result;
        }

        private PatchUserPageAccessByCompanyDetail PatchCompanyPageAccess(Companies company)
        {
            // Only users of this company code who pass UserEligibleToBePatched are passed on as
            // the company's user list.
            var users = _usersRepository.GetWhere(user =>
                user.CompanyCode == company.CompanyCode)
               .Where(user => UserEligibleToBePatched(user));

            var usersIdsToPatch = users
                .Where(user => user.CompanyCode == company.CompanyCode)
                .Select(user => user.Id)
                .ToList();

            var successUserList = new List<PatchUserDetail>();
            var unsuccessUserList = new List<UnsuccessPatchUserDetail>();

            var industryAccessiblePages = GetIndustryAccessiblePages(company.Id);
            // Only industry pages with a non-empty Permission are stored as the company's
            // accessible pages.
            var industryAccessiblePageIds = industryAccessiblePages?.Where(page => page.Permission.IsNotNullOrEmpty())?.Select(page => page.Id);


            // This has to be written before the per-user patch, because PatchUserPageAccess keeps
            // only pages for which IsVisibleToCompany holds.
            _pageManager.SetCompanyAccessiblePages(company.Id, pageIds: industryAccessiblePageIds);

            // Passing the user list as companyUsers makes PatchUserPageAccess filter that list in
            // memory instead of querying the repository again.
            var result = PatchUserPageAccess(includedUserIds: usersIdsToPatch, companyUsers: new KeyValuePair<Companies, IEnumerable<Users>>(company, users));
            if (result.SuccessCount > 0)
            {
                // Each successful id is mapped back to its user in the same users sequence to
                // build the detail record.
                result.SuccessPatchUserIds.ForEach(id =>
                {
                    var user = users.FirstOrDefault(user => user.Id == id);
                    successUserList.Add(new PatchUserDetail
                    {
                        UserId = user.Id,
                        Username = user.UserName,
                        Name = user.Name,
                        Email = user.Email
                    });
                });
            }

            if (result.UnsuccessCount > 0)
            {
                // Failure records already hold the user's details and reason, so they are copied
                // as they are.
                unsuccessUserList = result.UnsuccessPatchUserDetails.ToList();
            }

            var detailResult = new PatchUserPageAccessByCompanyDetail
            {
                CompanyId = company.Id,
                CompanyCode = company.CompanyCode,
                CompanyName = company.CompanyName,
                SuccessPatchUsers = successUserList,
                UnsuccessPatchUsers = unsuccessUserList,
            };

            return detailResult;
        }
        /// <summary>
        /// A user qualifies only when not deleted, PatchToKcstate equals 2 and UserRole is exactly
        /// one of the three listed strings; the comparison is case-sensitive.
        /// </summary>
        private bool UserEligibleToBePatched(Users user)
        {
            var eligibleRoles = new[] { "superadmin", "admin", "user" };
            return user.IsDeleted == false && user.PatchToKcstate == 2 && eligibleRoles.Contains(user.UserRole);
        }

        private IEnumerable<SimplePage> GetIndustryAccessiblePages(long companyId)
        {
            var companySettingRepo = new CompanySettingRepository();
            var companySetting = companySettingRepo.GetOne(companyId);
            // The company's AccType is cast to PageManager.Industry, and the pages whose
            // Industries include that value are kept.
            var pagesVisibleOnIndustry = PageManager.Pages.Where(page => page.Industries.Contains((PageManager.Industry)companySetting.AccType));

            return pagesVisibleOnIndustry;
        }

        /// <summary>
        /// Users are chosen in this order: the included ids (taken from companyUsers when given,
        /// otherwise from the repository), else every eligible user of companyUsers, else every
        /// eligible user. Excluded ids are then removed, and eligibility is re-checked on every
        /// branch.
        /// </summary>
        private PatchUserPageAccessResult PatchUserPageAccess(
            IEnumerable<long> includedUserIds = null,
            IEnumerable<long> excludedUserIds = null,
            KeyValuePair<Companies, IEnumerable<Users>> companyUsers = default)
        {
            var _pageRepository = new PageRepository();
            var _pageAccessRepository = new FfpageAccessesRepository();

            var usersToChange = default(IEnumerable<Users>);
            if (includedUserIds != null && includedUserIds.Any())
            {
                if (companyUsers.Value == null)
                {
                    usersToChange = _usersRepository.GetWhere(user => includedUserIds.Contains(user.Id)).Where(user => UserEligibleToBePatched(user));
                }
                else
                {
                    usersToChange = companyUsers.Value.Where(user => includedUserIds.Contains(user.Id) && UserEligibleToBePatched(user));
                }
            }

            // This also runs when includedUserIds is an empty list, so an empty list means no id
            // filter at all, not no users.
            if (usersToChange == null)
            {
                usersToChange = companyUsers.Value != null
                    ? companyUsers.Value.Where(user => UserEligibleToBePatched(user))
                    : _usersRepository.GetAll().Where(user => UserEligibleToBePatched(user));
            }

            if (excludedUserIds != null && excludedUserIds.Any())
                usersToChange = usersToChange.Where(user => excludedUserIds.Contains(user.Id) == false);

            var successPatchUserIds = new List<long>();
            var unsuccessPatchUserIds = new List<long>();
            var unsuccessPatchUserDetails = new List<UnsuccessPatchUserDetail>();

            var result = new PatchUserPageAccessResult();
            result.PatchCount = usersToChange.Count();
            result.UserIdsToPatch = usersToChange.Select(user => user.Id);
            result.SuccessPatchUserIds = successPatchUserIds;
            result.UnsuccessPatchUserIds = unsuccessPatchUserIds;
            result.UnsuccessPatchUserDetails = unsuccessPatchUserDetails;

            var company = companyUsers.Key;
            var industryPages = GetIndustryAccessiblePages(company.Id);
            // Company visibility reflects the page set that PatchCompanyPageAccess has just
            // written for this company.
            var industryAccessiblePages = industryPages.Where(page => page.IsVisibleToCompany(company.Id)).ToList();
            var industryAccessiblePageIds = industryAccessiblePages.Select(page => page.Id).ToList();
            // Pages with a V8PageId can be matched against the user's entries in FfpageAccesses,
            // whose Page column holds those ids.
            var industryAccessibleFFPages = industryAccessiblePages.Where(p => p.V8PageId != null).ToList();
            // Pages visible to all users are taken from the whole industry list, without the
            // company-visibility filter.
            var visibleToAllUserPageIds = industryPages.Where(page => page.IsVisibleToAllUsers).Select(page => page.Id).ToList();

            foreach (var user in usersToChange)
            {
                try
                {
                    var v3User = new User(user.Id);
                    // A user whose KeycloakInfo is null is recorded as a failure and skipped, so
                    // their role, pages and layout flag are left unchanged.
                    if (v3User.KeycloakInfo == null)
                    {
                        unsuccessPatchUserIds.Add(v3User.Id);
                        unsuccessPatchUserDetails.Add(new UnsuccessPatchUserDetail()
                        {
                            UserId = user.Id,
                            Name = user.Name,
                            Username = user.UserName,
                            Email = user.Email,
                            Reason = "User not exists in Keycloak"
                        });

                        continue;
                    }
                    // The role is patched before the user's page set is computed and written.
                    _roleManager.PatchUserRole(v3User);

                    // Collects the old page ids the user reaches through default access, so the
                    // user role can keep matching pages.
                    var currentAccessibleFfPageIds = _pageAccessRepository
                        .GetWhere(page => page.UserId == v3User.Id && page.DefaultUserAccess)
                        .Select(page => page.Page)
                        .ToList();

                    var retainedIndustryFFPages = industryAccessibleFFPages
                        .Where(page => currentAccessibleFfPageIds.Contains(page.V8PageId.Value))
                        .ToList();

                    var retainedIndustryPageIds = Enumerable.Empty<string>();
                    // Admin and superadmin get every industry page visible to the company. Plain
                    // users keep only the pages whose V8PageId they had before. Example: a user
                    // with old pages 10 and 12, with industry pages A (V8 10) and B (V8 11), keeps
                    // A plus every visible-to-all page.
                    if (user.UserRole == "admin" || user.UserRole == "superadmin")
                    {
                        retainedIndustryPageIds = industryAccessiblePageIds;
                    }
                    else if (user.UserRole == "user")
                    {
                        retainedIndustryPageIds = retainedIndustryFFPages.Select(page => page.Id).ToList();
                    }

                    retainedIndustryPageIds = retainedIndustryPageIds.Concat(visibleToAllUserPageIds).Distinct().ToList();

                    var existingAccessiblePageIds = _pageManager.GetUserAccessiblePages(v3User).Select(page => page.Id).ToList();
                    // Example: retained {A, C} and existing {A, B} grant C and revoke B. Any
                    // existing page outside the retained set is revoked, including pages outside
                    // the industry.
                    var grantedPageIds = retainedIndustryPageIds.Except(existingAccessiblePageIds).Distinct().ToList();
                    var revokedPageIds = existingAccessiblePageIds.Except(retainedIndustryPageIds).Distinct().ToList();

                    _pageManager.SetUserAccessiblePages(v3User, grantedPageIds: grantedPageIds, revokedPageIds: revokedPageIds);

                    // The user's layout flag is saved only after the new page set has been
                    // written, so a user whose page update throws is not switched.
                    user.ViewV9layout = true;

                    _usersRepository.Update(user);
                    
                    successPatchUserIds.Add(user.Id);

                }
                catch (Exception e)
                {
                    // Any exception raised during this user's steps lands here with its message as
                    // the reason; steps already done, such as the role patch, are not undone.
                    unsuccessPatchUserIds.Add(user.Id);
                    unsuccessPatchUserDetails.Add(new UnsuccessPatchUserDetail()
                    {
                        UserId = user.Id,
                        Name = user.Name,
                        Username = user.UserName,
                        Email = user.Email,
                        Reason = e.Message
                    });
                }
            }

            // Both counts are taken from the lists filled during the loop, so their sum can be
            // less than PatchCount only if the loop stopped early.
            result.SuccessCount = successPatchUserIds.Count;
            result.UnsuccessCount = unsuccessPatchUserIds.Count;
            return result;
        }

    }
}
