/*
 * Loads one billing account's details from a cube query, or, when built with an access token,
 * pages statements and calculated details through CubeUtility. The entity-id constructor picks a
 * filter column by entity type, queries Cube.GetBillingAddressCube and copies the first matching
 * row into the properties. The token constructor only stores the token, which both query methods
 * pass to CubeUtility.GetData. The two constructors set separate state, so a token-built instance
 * has no account fields and an id-built instance has a null token. GetStatements also derives a
 * Status for each returned row.
 */
using System;
using System.Collections.Generic;
using FensaTix.v3.Domain.Objects;
using FensaTix.Utility;
using DevExtreme.AspNet.Mvc;
using Newtonsoft.Json;
using VelbeMex.Enums;
using VelbeMex.ViewModel;

namespace FensaTix.v3.Domain.Objects
{
    public class Billing
    {
        /// <summary>
        /// Set only by the one-argument constructor and sent with every CubeUtility query; it stays
        /// null on instances built from an entity id.
        /// </summary>
        public string _encryptedAccessToken { get; set; }
        public string Id { get; set; }
        public string ServerGuid { get; set; }
        public long CompanyId { get; set; }
        public string CompanyName { get; set; }
        public double AccountBalance { get; set; }
        public string IsActive { get; set; }
        public DateTime ActivationDate { get; set; }
        public string BillingCycle { get; set; }
        public string PaymentMode { get; set; }
        public DateTime NextBillingDate { get; set; }
        public string Currency { get; set; }
        public string TaxCode { get; set; }
        public long FinancialEntityId { get; set; }
        public string FinancialEntityName { get; set; }
        public string SageReferenceId { get; set; }
        public long OdooPartnerId { get; set; }
        public Double TaxRate { get; set; }
        public double CurrencyRate { get; set; }
        public DateTime LastStatementDate { get; set; }
        public long ResellerId { get; set; }
        /// <summary>
        /// Builds one equals filter on a single company_billing_address column chosen by
        /// EntityType. The default Company matches FinancialEntityId, and any type other than
        /// BillingAccount, Company or ResellerCompany falls to OdooPartnerId.
        /// </summary>
        public Billing(String EntityId, EntityType EntityType = EntityType.Company)
        {
            List<object> filters = new List<object>();

            // A billing account id (the controller's EntityType.BillingAccount) is matched against BillingAccountId;
            // compared with a member named Hardware that no caller passes, it fell through to OdooPartnerId.
            if (EntityType == EntityType.BillingAccount)
            {
                filters.Add(new And<String, String, List<String>>("company_billing_address.BillingAccountId", "equals", new List<String>() { EntityId.ToString() }));
            }
            else if (EntityType == EntityType.Company)
            {
                filters.Add(new And<String, String, List<String>>("company_billing_address.FinancialEntityId", "equals", new List<String>() { EntityId.ToString() }));
            }
            else if (EntityType == EntityType.ResellerCompany)
            {
                filters.Add(new And<String, String, List<String>>("company_billing_address.ResellerId", "equals", new List<String>() { EntityId.ToString() }));
            }
            else
            {
                filters.Add(new And<String, String, List<String>>("company_billing_address.OdooPartnerId", "equals", new List<String>() { EntityId.ToString() }));
            }

            List<BillingAccounting> billingAccounts = Cube.GetBillingAddressCube(filters, null);

            // Only the first row is copied when several match. With a null or empty result every
            // property keeps its default: null strings, zero numbers and DateTime.MinValue dates.
            if (billingAccounts != null && billingAccounts.Count > 0)
            {
                Id = billingAccounts[0].Id;
                ServerGuid = billingAccounts[0].ServerGuid;
                CompanyId = billingAccounts[0].CompanyId;
                CompanyName = billingAccounts[0].CompanyName;
                AccountBalance = billingAccounts[0].AccountBalance;
                IsActive = billingAccounts[0].IsActive;
                ActivationDate = billingAccounts[0].ActivationDate;
                BillingCycle = billingAccounts[0].BillingCycle;
                PaymentMode = billingAccounts[0].PaymentMode;
                NextBillingDate = billingAccounts[0].NextBillingDate;
                Currency = billingAccounts[0].Currency;
                TaxCode = billingAccounts[0].TaxCode;
                FinancialEntityId = billingAccounts[0].FinancialEntityId;
                FinancialEntityName = billingAccounts[0].FinancialEntityName;
                OdooPartnerId = billingAccounts[0].OdooPartnerId;
                TaxRate = billingAccounts[0].TaxRate;
                SageReferenceId = billingAccounts[0].SageReferenceId;
                CurrencyRate = billingAccounts[0].CurrencyRate;
                LastStatementDate = billingAccounts[0].LastStatementDate;
                ResellerId = billingAccounts[0].ResellerId;
            }
        }

        /// <summary>
        /// Stores only the token for the query methods; no account data is loaded, so the account
        /// properties stay at their defaults.
        /// </summary>
        public Billing(String AToken)
        {
            _encryptedAccessToken = AToken;
        }

        public IEnumerable<StatementExtended> GetStatements(DataSourceLoadOptions loadOptions, out int totalCount)
        {

            IEnumerable<StatementExtended> data = new List<StatementExtended>();

            try
            {
                // The cube applies the grid's paging, sorting and filtering from loadOptions and
                // reports the unpaged row count through totalCount.
                IEnumerable<Statement> Statements = FensaTix.Utility.CubeUtility.GetData<Statement>(loadOptions, "invoicing_workspace", out totalCount, _encryptedAccessToken);
                // Round-tripping through JSON copies each Statement into a StatementExtended,
                // matched by property name, so a Status can be set on every row.
                data = JsonConvert.DeserializeObject<List<StatementExtended>>(Statements.Serialize());

                //Calculate Status
                foreach (var statement in data)
                {
                    // Step 1 : Amount to be Invoice - ToBeInvoiceAmount > 0 && Sales order column empty
                    if (statement.ToInvoiceUntaxedAmount > 0
                        && statement.SalesOrderName.IsNullOrEmpty())
                    {
                        statement.Status = "To Invoice";
                    }

                    //Step 2 : Amount to be Invoice - ToBeInvoiceAmount > 0 && Sales order column has value
                    else if (statement.ToInvoiceUntaxedAmount > 0
                        && statement.SalesOrderName.IsNotNullOrEmpty())
                    {
                        statement.Status = "Invoiced";
                    }


                    //Step 3 : Amount to be Invoice - no positive ToBeInvoiceAmount
                    else
                    {
                        statement.Status = "No Action Required";
                    }
                }
            }
            catch (Exception ex)
            {
                // Rewraps the failure as a plain Exception whose message is the original's full
                // text, including its stack trace, so callers cannot catch by the original
                // exception type.
                throw new Exception(ex.ToString());
            }
            return data;
        }

        public IEnumerable<BillingAccountCalculatedDetails> GetCalculatedDetails(DataSourceLoadOptions loadOptions, out int totalCount)
        {

            IEnumerable<BillingAccountCalculatedDetails> data = new List<BillingAccountCalculatedDetails>();

            try
            {
                IEnumerable<BillingAccountCalculatedDetails> Statements = FensaTix.Utility.CubeUtility.GetData<BillingAccountCalculatedDetails>(loadOptions, "billing_account_calculated_details", out totalCount, _encryptedAccessToken);
                // The round trip to the same type turns the cube result into a new, fully built
                // List before it is returned.
                data = JsonConvert.DeserializeObject<List<BillingAccountCalculatedDetails>>(Statements.Serialize());

            }
            catch (Exception ex)
            {
                // Rewraps the failure the same way GetStatements does, losing the original
                // exception type.
                throw new Exception(ex.ToString());
            }
            return data;
        }

    }
}
