/*
 * Fetches pricing rules from a cube query API and turns each returned row into an
 * OdooPricingSettingVM. The caller passes filters and, optionally, the columns to return. The
 * method builds a CubeQuery, sends it through CubeUtility.CallApi, and parses the JSON reply as a
 * dynamic object. It throws if the reply carries an error, and otherwise copies each row's values
 * by their full column keys.
 */
using DevExtreme.AspNet.Data;
using FensaTix.TORTELIOEnum;
using VelbeMex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using VelbeMex.ViewModel;
using FensaTix.Utility;
using FensaTix.Utility.ViewModel;

namespace FensaTix.v3.Domain.Objects
{
    public partial class Cube
    {
        public static List<OdooPricingSettingVM> GetBasicPricingList(List<object> filters, List<string> dimension = null)
        {
            string cubename = "odoo_pricing_setting_rule_3";
            // Column keys are prefixed with the cube name, for example
            // "odoo_pricing_setting_rule_3.Price", because each returned row is keyed that way.
            string PartnerName = cubename + ".PartnerName";
            string OdooPartnerId = cubename + ".OdooPartnerId";
            string SageAccountRef = cubename + ".SageAccountRef";
            string ProductTemplateId = cubename + ".ProductTemplateId";
            string ProductTemplateName = cubename + ".ProductTemplateName";
            string ProductId = cubename + ".ProductId";
            string ProductName = cubename + ".ProductName";
            string CurrencyName = cubename + ".CurrencyName";
            string Price = cubename + ".Price";

            // When no list is passed, all nine columns are requested. A list passed by the caller
            // replaces this default entirely.
            if (dimension == null)
            {
                dimension = new List<string> { PartnerName, OdooPartnerId, SageAccountRef, ProductTemplateId, ProductTemplateName, ProductId, ProductName, CurrencyName, Price };
            }
            // With no measures requested, rows hold only dimension values.
            CubeQuery query = new CubeQuery()
            {
                filters = filters,
                dimensions = dimension,
                measures = new List<string>(),
                limit = 0,
            };
            dynamic obj = JsonConvert.DeserializeObject(CubeUtility.CallApi(query).ToString());
            // Any non-null error field aborts the call, and its text becomes the exception
            // message.
            if(obj.error != null)
            {
                throw new Exception(obj.error.ToString());
            }
            var list = new List<OdooPricingSettingVM>();
            foreach(var data in obj.data)
            {
                // The Price column fills NormalPrice, and each JSON value is converted to the
                // property's type at runtime through dynamic binding.
                list.Add(new OdooPricingSettingVM
                {
                    PartnerName = data[PartnerName],
                    SageAccountRef = data[SageAccountRef],
                    OdooPartnerId = data[OdooPartnerId],
                    ProductTemplateId = data[ProductTemplateId],
                    ProductTemplateName = data[ProductTemplateName],
                    ProductId = data[ProductId],
                    ProductName = data[ProductName],
                    NormalPrice = data[Price],
                    CurrencyName = data[CurrencyName],
                });
            }
            return list;
        }
    }
}
