/*
 * Queries one recipient group, identified by Id: its member rows, its action log, and the users
 * not yet in it. The two list methods add a condition on the group's Id to the caller's DevExtreme
 * filter and pass the options on to CentralContactControl, which adds the role scope and runs the
 * query. The available-user method calls CentralContactControl's user query and this class's
 * member query, each with fresh empty options, and subtracts the members from the users.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Mvc;
using FensaTix.v3.Domain.Objects;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// Bound to a single group through Id, which every query here filters on.
    /// </summary>
    public class RecipientGroup
    {
        /// <summary>
        /// Used as a string in the GroupId and ContactGroupId conditions.
        /// </summary>
        public long Id { get; set; }
        public RecipientGroup(long id)
        {
            Id = id;
        }

        #region Get
        /// <summary>
        /// Returns member rows of this group, scoped further by role inside CentralContactControl.
        /// The caller's loadOptions object is changed in place.
        /// </summary>
        public IEnumerable<RecipientGroupListModel> GetSelectedRecipientGroupUser(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            List<RecipientGroupListModel> _records = new List<RecipientGroupListModel>();

            try
            {

                List<dynamic> _filter = new List<dynamic>();
                // The group condition, for example ["GroupId","=","7"] for Id 7.
                JArray _groupFilter = new JArray()
                {
                    "GroupId",
                    "=",
                    this.Id.ToString()
                };

                if (loadOptions.Filter != null)
                {
                    if (loadOptions.Filter.Count > 0)
                    {
                        // A fresh JArray built from the group condition's tokens, placed after the
                        // client filter.
                        JArray _originalFilter = new JArray();
                        _originalFilter.Add(_groupFilter[0]);
                        _originalFilter.Add(_groupFilter[1]);
                        _originalFilter.Add(_groupFilter[2]);

                        // A string first element means a single triplet, copied as three items.
                        // Any other first element means a compound filter, wrapped whole as one
                        // group.
                        bool _checkFilter = loadOptions.Filter[0].GetType() == typeof(string);

                        if (_checkFilter)
                        {
                            JArray _newFilter = new JArray();
                            _newFilter.Add(loadOptions.Filter[0]);
                            _newFilter.Add(loadOptions.Filter[1]);
                            _newFilter.Add(loadOptions.Filter[2]);

                            loadOptions.Filter.Clear();
                            _filter.Add(_newFilter);
                        }
                        else
                        {
                            List<object> _clientFilter = new List<object>();
                            foreach (var criteria in loadOptions.Filter)
                            {
                                _clientFilter.Add(criteria);
                            }

                            loadOptions.Filter.Clear();
                            _filter.Add(_clientFilter);
                        }

                        // The client filter comes first and the group condition second, for
                        // example [["Name","contains","a"],"and",["GroupId","=","7"]].
                        _filter.Add("and");
                        _filter.Add(_originalFilter);
                        loadOptions.Filter = _filter;
                    }
                    else
                    {
                        // With no client filter, the group condition is laid flat. Its items are
                        // JValue tokens, not strings, so CentralContactControl takes its
                        // non-string branch and nests them as one group after the role scope.
                        _filter.Add(_groupFilter[0]);
                        _filter.Add(_groupFilter[1]);
                        _filter.Add(_groupFilter[2]);
                        loadOptions.Filter = _filter;
                    }
                }
                else
                {
                    _filter.Add(_groupFilter[0]);
                    _filter.Add(_groupFilter[1]);
                    _filter.Add(_groupFilter[2]);
                    loadOptions.Filter = _filter;
                }

                // CentralContactControl adds the role scope, runs the query and sets totalCount.
                _records = new CentralContactControl().GetSelectedRecipientGroupUser(loadOptions, out totalCount, AToken).ToList();
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.ToString());
            }
            return _records;
        }

        /// <summary>
        /// Same merge as the member query, but matches the log's ContactGroupId column.
        /// </summary>
        public IEnumerable<RecipientGroupActionLogModel> GetSelectedRecipientGroupActionLog(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            IEnumerable<RecipientGroupActionLogModel> _records = new List<RecipientGroupActionLogModel>();

            try
            {

                List<dynamic> _filter = new List<dynamic>();
                JArray _groupFilter = new JArray()
                {
                    "ContactGroupId",
                    "=",
                    this.Id.ToString()
                };

                if (loadOptions.Filter != null)
                {
                    if (loadOptions.Filter.Count > 0)
                    {
                        bool _checkFilter = loadOptions.Filter[0].GetType() == typeof(string);

                        if (_checkFilter)
                        {
                            JArray _newFilter = new JArray();
                            _newFilter.Add(loadOptions.Filter[0]);
                            _newFilter.Add(loadOptions.Filter[1]);
                            _newFilter.Add(loadOptions.Filter[2]);

                            loadOptions.Filter.Clear();
                            _filter.Add(_newFilter);
                        }
                        else
                        {
                            List<object> _clientFilter = new List<object>();
                            foreach (var criteria in loadOptions.Filter)
                            {
                                _clientFilter.Add(criteria);
                            }

                            loadOptions.Filter.Clear();
                            _filter.Add(_clientFilter);
                        }

                        _filter.Add("and");
                        // Here the group JArray itself is appended, not a copy of its tokens.
                        _filter.Add(_groupFilter);
                        loadOptions.Filter = _filter;
                    }
                    else
                    {
                        _filter.Add(_groupFilter[0]);
                        _filter.Add(_groupFilter[1]);
                        _filter.Add(_groupFilter[2]);
                        loadOptions.Filter = _filter;
                    }
                }
                else
                {
                    _filter.Add(_groupFilter[0]);
                    _filter.Add(_groupFilter[1]);
                    _filter.Add(_groupFilter[2]);
                    loadOptions.Filter = _filter;
                }

                // Delegates to CentralContactControl's action log query, which adds the
                // EntityTypeId scope.
                _records = new CentralContactControl().GetSelectedRecipientGroupActionLog(loadOptions, out totalCount, AToken);
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.ToString());
            }
            return _records;
        }

        /// <summary>
        /// Lists users the token may see who are not yet members of this group.
        /// </summary>
        public IEnumerable<RecipientAvailableModel> GetRecipientGroupAvailableUser(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            List<RecipientAvailableModel> _allUser = new List<RecipientAvailableModel>();

            try
            {
                string _accessToken = "";
                long _entityTypeId = 0;

                if (AToken != null)
                {
                    var token = FensaTix.Utility.TORTELIOUtility.DecryptAToken(AToken);
                    if (token != null)
                    {
                        _accessToken = token.ServerGUID;
                        _entityTypeId = token.CompanyID;
                    }
                }

                DataSourceLoadOptions _original = new DataSourceLoadOptions();
                // Fresh options carry no client filter or paging, so every user in the role's
                // scope is loaded.
                IEnumerable<UserListModel> _userLoad = new CentralContactControl().GetCompanyV9Users(_original, out totalCount, AToken);

                int _memberCount;
                // Current members are loaded with fresh options too, and their ContactId values
                // are compared with user UserId values.
                List<long?> _userIds = GetSelectedRecipientGroupUser(new DataSourceLoadOptions(), out _memberCount, AToken).ToList().Select(w => w.ContactId).ToList();

                foreach (var user in _userLoad)
                {
                    // For example, with users 1 to 5 and members whose ContactId is 2 and 4, users
                    // 1, 3 and 5 are returned.
                    if (!_userIds.Contains(user.UserId))
                    {
                        RecipientAvailableModel _user = new RecipientAvailableModel
                        {
                            ID = user.UserId,
                            Name = user.Name,
                            Email = user.Email,
                        };
                        _allUser.Add(_user);
                    }
                }
                // Replaces the user count from GetCompanyV9Users with the number of users left
                // after removing members, 3 in the example above.
                totalCount = _allUser.Count;
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.ToString());
            }
            return _allUser;
        }
        #endregion
    }

}
