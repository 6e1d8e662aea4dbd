/*
 * Queries a cube API for company billing-account rows and turns each returned row into a
 * BillingAccounting object. The method builds the field names, sends them with the caller's
 * filters as a CubeQuery, and reads the response as dynamic JSON. If the response carries an
 * error, the method throws. Otherwise each element of the data array becomes one object, and any
 * missing field gets a default value.
 */
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;

namespace FensaTix.v3.Domain.Objects
{
    public partial class Cube
    {

        /// <summary>
        /// The filters are passed through unchanged. A non-null dimension list replaces the default
        /// set entirely, so any field it leaves out comes back as that field's default.
        /// </summary>
        public static List<BillingAccounting> GetBillingAddressCube(List<Object> filters, List<string> dimension = null)
        {
            var collection = "company_billing_address";
            // Each name is the collection plus a field, for example
            // "company_billing_address.CompanyId". The same string is sent in the request and used
            // later as the key for reading each row, so both uses must stay identical.
            var billingAccountIdDim = collection + ".BillingAccountId";
            var serverGuidDim = collection + ".ServerGuid";
            var companyIdDim = collection + ".CompanyId";
            var companyNameDim = collection + ".CompanyName";
            var accountBalanceDim = collection + ".AccountBalance";
            var isActiveDim = collection + ".IsActive";
            var activationDateDim = collection + ".ActivationDate";
            var billingCycleDim = collection + ".BillingCycle";
            var paymentModeDim = collection + ".PaymentMode";
            var nextBillingDateDim = collection + ".NextBillingDate";
            var currencyDim = collection + ".Currency";
            var taxCodeDim = collection + ".TaxCode";
            var financialEntityIdDim = collection + ".FinancialEntityId";
            var financialEntityNameDim = collection + ".FinancialEntityName";
            var taxRateDim = collection + ".TaxRate";
            var currencyrateDim = collection + ".CurrencyRate";
            var odooPartnerIdDim = collection + ".OdooPartnerId";
            var sageReferenceIdDim = collection + ".SageReferenceId";
            var resellerIdDim = collection + ".ResellerId";
            var lastStatementDateDim = collection + ".LastStatementDate";
            if (dimension == null)
            {
                // The default requests all twenty fields. Their order here does not affect the
                // mapping below, because each value is read by its key.
                dimension = new List<string> { billingAccountIdDim, serverGuidDim, companyIdDim, companyNameDim, accountBalanceDim, isActiveDim, activationDateDim, billingCycleDim, paymentModeDim, nextBillingDateDim, currencyDim, taxCodeDim, financialEntityIdDim, financialEntityNameDim, taxRateDim, currencyrateDim, sageReferenceIdDim, odooPartnerIdDim, resellerIdDim, lastStatementDateDim };
            }
            // With no measures, the request asks only for dimension values.
            var query = new CubeQuery
            {
                filters = filters,
                dimensions = dimension,
                measures = new List<string>(),
                limit = 0,
            };
            var types = CubeUtility.CallApi(query);
            // The API result is turned into text and parsed again, so the fields can be read
            // dynamically by their full names.
            dynamic jsonResult = JsonConvert.DeserializeObject(types.ToString());
            if (jsonResult.error != null)
            {
                // The server's error text becomes the message of a plain Exception, and no partial
                // list is returned.
                throw new Exception(jsonResult.error.ToString());
            }
            var billingAddresses = new List<BillingAccounting>();
            // An empty data array gives an empty list.
            foreach (var item in jsonResult.data)
            {
                // A field falls back to a default when its lookup yields null: strings and
                // IsActive become "", numeric fields become 0, and dates become 1 January 2000.
                billingAddresses.Add(new BillingAccounting()
                {
                    Id = item[billingAccountIdDim] != null ? item[billingAccountIdDim] : "",
                    ServerGuid = item[serverGuidDim] != null ? item[serverGuidDim] : "",
                    CompanyId = item[companyIdDim] != null ? item[companyIdDim] : 0,
                    CompanyName = item[companyNameDim] != null ? item[companyNameDim] : "",
                    AccountBalance = item[accountBalanceDim] != null ? item[accountBalanceDim] : 0,
                    IsActive = item[isActiveDim] != null ? item[isActiveDim] : "",
                    ActivationDate = item[activationDateDim] != null ? item[activationDateDim] : new DateTime(2000, 1, 1),
                    BillingCycle = item[billingCycleDim] != null ? item[billingCycleDim] : "",
                    PaymentMode = item[paymentModeDim] != null ? item[paymentModeDim] : "",
                    NextBillingDate = item[nextBillingDateDim] != null ? item[nextBillingDateDim] : new DateTime(2000, 1, 1),
                    Currency = item[currencyDim] != null ? item[currencyDim] : "",
                    TaxCode = item[taxCodeDim] != null ? item[taxCodeDim] : "",
                    FinancialEntityId = item[financialEntityIdDim] != null ? item[financialEntityIdDim] : 0,
                    FinancialEntityName = item[financialEntityNameDim] != null ? item[financialEntityNameDim] : "",
                    TaxRate = item[taxRateDim] != null ? item[taxRateDim] : 0,
                    CurrencyRate = item[currencyrateDim] != null ? item[currencyrateDim] : 0,
                    OdooPartnerId = item[odooPartnerIdDim] != null ? item[odooPartnerIdDim] : 0,
                    SageReferenceId = item[sageReferenceIdDim] != null ? item[sageReferenceIdDim] : "",
                    ResellerId = item[resellerIdDim] != null ? item[resellerIdDim] : 0,
                    LastStatementDate = item[lastStatementDateDim] != null ? item[lastStatementDateDim] : new DateTime(2000, 1, 1),
                });
            }

            // The objects come back in the order the response listed them.
            return billingAddresses;
        }

    }
}
