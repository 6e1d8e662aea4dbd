/*
 * Runs paged, filtered grid queries for recipient groups, contact groups, group action logs and
 * users, and maps the rows onto typed models. Each of the four methods decrypts the caller's
 * access token and builds a scope filter from its role. It then merges that scope with the
 * DevExtreme filter already on the load options, writes the merged filter back onto those options,
 * and hands them to CubeUtility.GetData with a fixed source name. The returned dynamic rows are
 * serialized to JSON and deserialized into the model list. The total row count comes back through
 * the out parameter.
 */
using DevExtreme.AspNet.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using FensaTix.Utility;
using FCEnum = FensaTix.TORTELIOEnum;

namespace FensaTix.v3.Domain.Objects
{
    /// <summary>
    /// Holds no state, so a new instance can be created for each query, as RecipientGroup does.
    /// </summary>
    public class CentralContactControl
    {
        public CentralContactControl()
        {
        }

        #region GET

        /// <summary>
        /// Returns recipient group rows from the recipient_group_list source, limited to what the
        /// token's role may see. The caller's loadOptions object is changed in place: on return its
        /// Filter holds the merged scope and client filter, so reusing the same options for a
        /// second call would apply the scope twice.
        /// </summary>
        public IEnumerable<RecipientGroupListModel> GetSelectedRecipientGroupUser(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            IEnumerable<RecipientGroupListModel> _records = new List<RecipientGroupListModel>();

            try
            {
                List<object> _filter = new List<object>();

                JArray companyFilter = new JArray();
                JArray entityTypeFilter = new JArray();

                // When AToken is null or does not decrypt to a token, no scope is added and only
                // the client's own filter reaches the query.
                DataManagerAPI.ViewModels.AccessToken token = TORTELIOUtility.DecryptAToken(AToken);
                if (token != null)
                {
                    #region Select Role
                    // The role is lowered before comparing, so "SuperAdmin" and "superadmin" match
                    // alike. A super admin gets no scope conditions, leaving _filter empty.
                    if (token.Role.ToLower() == "superadmin")
                    {
                        //returns all company customer 
                    }
                    else if (token.Role.ToLower() == "reseller")
                    {
                        // A reseller is scoped to rows whose CompanyId equals its ResellerID and
                        // whose EntityType is the Reseller enum value, written as a string.
                        companyFilter.Add("CompanyId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.ResellerID);

                        entityTypeFilter.Add("EntityType");
                        entityTypeFilter.Add("=");
                        entityTypeFilter.Add(((int)FCEnum.Entity.Reseller).ToString());

                        _filter.Add(companyFilter);
                        _filter.Add("and");
                        _filter.Add(entityTypeFilter);
                    }
                    else
                    {
                        // Every role other than superadmin and reseller is scoped to its own
                        // CompanyID with the Customer entity type. For example, CompanyID 42
                        // yields [["CompanyId","=",42],"and",["EntityType","=","<Customer
                        // value>"]].
                        companyFilter.Add("CompanyId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.CompanyID);

                        entityTypeFilter.Add("EntityType");
                        entityTypeFilter.Add("=");
                        entityTypeFilter.Add(((int)FCEnum.Entity.Customer).ToString());

                        _filter.Add(companyFilter);
                        _filter.Add("and");
                        _filter.Add(entityTypeFilter);
                    }
                    #endregion
                }

                if (loadOptions.Filter != null)
                {
                    if (loadOptions.Filter.Count > 0)
                    {
                        // A first element that is a string marks a single DevExtreme condition
                        // such as ["Name","contains","a"]. Any other first element, such as a
                        // nested array, marks a compound filter.
                        bool _checkFilter = loadOptions.Filter[0].GetType() == typeof(string);

                        if (_checkFilter)
                        {
                            // Only the first three elements are copied, which covers exactly one
                            // field, operator and value triplet.
                            JArray _newFilter = new JArray();
                            _newFilter.Add(loadOptions.Filter[0]);
                            _newFilter.Add(loadOptions.Filter[1]);
                            _newFilter.Add(loadOptions.Filter[2]);

                            // This empties the caller's original list object; its criteria now
                            // live in _newFilter.
                            loadOptions.Filter.Clear();

                            // The "and" joiner is added only when a scope exists, so a super
                            // admin's filter becomes just the client condition, not a dangling
                            // "and".
                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            _filter.Add(_newFilter);
                        }
                        else
                        {
                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            // The whole compound filter is wrapped as one nested group, so its own
                            // "and"/"or" operators stay inside it. For example, [[A],"or",[B]]
                            // scoped for a customer becomes
                            // [[company],"and",[type],"and",[[A],"or",[B]]].
                            List<object> _clientFilter = new List<object>();
                            foreach (var criteria in loadOptions.Filter)
                            {
                                _clientFilter.Add(criteria);
                            }

                            loadOptions.Filter.Clear();
                            _filter.Add(_clientFilter);
                        }

                        // Filter now points to the new _filter list, not to the cleared client
                        // list.
                        loadOptions.Filter = _filter;
                    }
                    else
                    {
                        // An empty client filter leaves only the scope. For a super admin, that is
                        // an empty list with no conditions.
                        loadOptions.Filter = _filter;
                    }
                }
                else
                {
                    loadOptions.Filter = _filter;
                }

                // GetData receives the merged options and the source name and fills totalCount.
                // Paging, sorting and the rest of loadOptions pass through unchanged.
                IEnumerable<dynamic> results = CubeUtility.GetData<RecipientGroupListModel>(loadOptions, "recipient_group_list", out totalCount, AToken);

                // The dynamic rows are round-tripped through JSON so that their fields bind to
                // RecipientGroupListModel properties by name.
                _records = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RecipientGroupListModel>>(results.Serialize());
            }
            catch (Exception Ex)
            {
                // Any failure is rethrown as a plain Exception whose message carries the original
                // exception's type, message and stack text.
                throw new Exception(Ex.ToString());
            }
            return _records;
        }

        /// <summary>
        /// Same scope-and-merge steps as the recipient group query, reading from
        /// recipient_contact_group and returning RecipientContactGroupModel rows.
        /// </summary>
        public IEnumerable<RecipientContactGroupModel> GetRecipientContactGroup(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            IEnumerable<RecipientContactGroupModel> _records = new List<RecipientContactGroupModel>();

            try
            {
                List<object> _filter = new List<object>();

                JArray companyFilter = new JArray();
                JArray entityTypeFilter = new JArray();

                DataManagerAPI.ViewModels.AccessToken token = TORTELIOUtility.DecryptAToken(AToken);
                if (token != null)
                {
                    #region Select Role
                    if (token.Role.ToLower() == "superadmin")
                    {
                        //returns all company customer 
                    }
                    else if (token.Role.ToLower() == "reseller")
                    {
                        companyFilter.Add("CompanyId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.ResellerID);

                        entityTypeFilter.Add("EntityType");
                        entityTypeFilter.Add("=");
                        entityTypeFilter.Add(((int)FCEnum.Entity.Reseller).ToString());

                        _filter.Add(companyFilter);
                        _filter.Add("and");
                        _filter.Add(entityTypeFilter);
                    }
                    else
                    {
                        companyFilter.Add("CompanyId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.CompanyID);

                        entityTypeFilter.Add("EntityType");
                        entityTypeFilter.Add("=");
                        entityTypeFilter.Add(((int)FCEnum.Entity.Customer).ToString());

                        _filter.Add(companyFilter);
                        _filter.Add("and");
                        _filter.Add(entityTypeFilter);
                    }
                    #endregion
                }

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

                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            _filter.Add(_newFilter);
                        }
                        else
                        {
                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            List<object> _clientFilter = new List<object>();
                            foreach (var criteria in loadOptions.Filter)
                            {
                                _clientFilter.Add(criteria);
                            }

                            loadOptions.Filter.Clear();
                            _filter.Add(_clientFilter);
                        }

                        loadOptions.Filter = _filter;
                    }
                    else
                    {
                        loadOptions.Filter = _filter;
                    }
                }
                else
                {
                    loadOptions.Filter = _filter;
                }


                // The source name here is the only point where this query differs from the group
                // list query.
                IEnumerable<dynamic> results = CubeUtility.GetData<RecipientContactGroupModel>(loadOptions, "recipient_contact_group", out totalCount, AToken);

                _records = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RecipientContactGroupModel>>(results.Serialize());
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.ToString());
            }
            return _records;
        }

        /// <summary>
        /// Returns action log rows from recipient_group_action_log. The scope column is
        /// EntityTypeId instead of CompanyId, paired with the same EntityType condition.
        /// </summary>
        public IEnumerable<RecipientGroupActionLogModel> GetSelectedRecipientGroupActionLog(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            IEnumerable<RecipientGroupActionLogModel> _records = new List<RecipientGroupActionLogModel>();

            try
            {
                List<object> _filter = new List<object>();

                JArray companyFilter = new JArray();
                JArray entityTypeFilter = new JArray();

                DataManagerAPI.ViewModels.AccessToken token = TORTELIOUtility.DecryptAToken(AToken);
                if (token != null)
                {
                    #region Select Role
                    if (token.Role.ToLower() == "superadmin")
                    {
                        //returns all company customer 
                    }
                    else if (token.Role.ToLower() == "reseller")
                    {
                        // For a reseller, the ResellerID is matched against EntityTypeId.
                        companyFilter.Add("EntityTypeId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.ResellerID);

                        entityTypeFilter.Add("EntityType");
                        entityTypeFilter.Add("=");
                        entityTypeFilter.Add(((int)FCEnum.Entity.Reseller).ToString());

                        _filter.Add(companyFilter);
                        _filter.Add("and");
                        _filter.Add(entityTypeFilter);
                    }
                    else
                    {
                        companyFilter.Add("EntityTypeId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.CompanyID);

                        entityTypeFilter.Add("EntityType");
                        entityTypeFilter.Add("=");
                        entityTypeFilter.Add(((int)FCEnum.Entity.Customer).ToString());

                        _filter.Add(companyFilter);
                        _filter.Add("and");
                        _filter.Add(entityTypeFilter);
                    }
                    #endregion
                }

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

                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            _filter.Add(_newFilter);
                        }
                        else
                        {
                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            List<object> _clientFilter = new List<object>();
                            foreach (var criteria in loadOptions.Filter)
                            {
                                _clientFilter.Add(criteria);
                            }

                            loadOptions.Filter.Clear();
                            _filter.Add(_clientFilter);
                        }

                        loadOptions.Filter = _filter;
                    }
                    else
                    {
                        loadOptions.Filter = _filter;
                    }
                }
                else
                {
                    loadOptions.Filter = _filter;
                }


                // The merged filter and totalCount follow the same path as in the other queries.
                IEnumerable<dynamic> results = CubeUtility.GetData<RecipientGroupActionLogModel>(loadOptions, "recipient_group_action_log", out totalCount, AToken);

                _records = Newtonsoft.Json.JsonConvert.DeserializeObject<List<RecipientGroupActionLogModel>>(results.Serialize());
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.ToString());
            }
            return _records;
        }

        /// <summary>
        /// Returns user rows from user_list. The scope here is a single condition with no
        /// EntityType part.
        /// </summary>
        public IEnumerable<UserListModel> GetCompanyV9Users(DataSourceLoadOptions loadOptions, out int totalCount, string AToken = null)
        {
            List<UserListModel> _users = new List<UserListModel>();

            try
            {
                List<object> _filter = new List<object>();

                JArray companyFilter = new JArray();
                JArray entityTypeFilter = new JArray();

                DataManagerAPI.ViewModels.AccessToken token = TORTELIOUtility.DecryptAToken(AToken);
                if (token != null)
                {
                    #region Select Role
                    if (token.Role.ToLower() == "superadmin")
                    {
                        //returns all company customer 
                    }
                    else if (token.Role.ToLower() == "reseller")
                    {
                        // Resellers and other non-superadmin roles each get only the EntityTypeId
                        // condition, so _filter holds one triplet and a later client filter is
                        // joined with a single "and".
                        companyFilter.Add("EntityTypeId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.ResellerID);

                        _filter.Add(companyFilter);
                    }
                    else
                    {
                        companyFilter.Add("EntityTypeId");
                        companyFilter.Add("=");
                        companyFilter.Add(token.CompanyID);

                        _filter.Add(companyFilter);
                    }
                    #endregion
                }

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

                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            _filter.Add(_newFilter);
                        }
                        else
                        {
                            if (_filter.Count > 0)
                            {
                                _filter.Add("and");
                            }

                            List<object> _clientFilter = new List<object>();
                            foreach (var criteria in loadOptions.Filter)
                            {
                                _clientFilter.Add(criteria);
                            }

                            loadOptions.Filter.Clear();
                            _filter.Add(_clientFilter);
                        }

                        loadOptions.Filter = _filter;
                    }
                    else
                    {
                        loadOptions.Filter = _filter;
                    }
                }
                else
                {
                    loadOptions.Filter = _filter;
                }


                // totalCount is filled by GetData for the whole filtered set.
                IEnumerable<dynamic> results = CubeUtility.GetData<UserListModel>(loadOptions, "user_list", out totalCount, AToken);

                // Unlike the other queries, this one keeps the result as a List, so the returned
                // object is the deserialized list itself.
                _users = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserListModel>>(results.Serialize());
            }
            catch (Exception Ex)
            {
                throw new Exception(Ex.ToString());
            }
            return _users;
        }
        #endregion


    }
}
