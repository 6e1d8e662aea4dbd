using System;
using System.Collections.Generic;
using System.Linq;
using FensaTix.DomainObject.ViewModel;
using FensaTix.Utility;
using Newtonsoft.Json;
using RestSharp;
using Service.ViewModel;
using VelbeMex.ViewModel;

namespace FensaTix.DomainObject.Component
{
    /// <summary>
    /// A part built into a device, with the variants that the ERP (Odoo) lists for its product.
    /// </summary>
    public class Component
    {
        public string Serial { get; set; }
        public string ComponentName { get; set; }
        protected List<OdooProductVariantVM> VariantList { get; set; }

        /// <summary>
        /// The name of the component's product in Odoo: the component's own name unless a subclass names its product.
        /// </summary>
        protected virtual string OdooProductName { get => ComponentName; }

        public Component(ComponentVM componentVM)
        {
            Serial = componentVM.ComponentSerial;
            ComponentName = componentVM.ComponentName;
        }

        /// <summary>
        /// Loads the variants of the Odoo product named by OdooProductName through the Odoo bridge, sorted by Variant.
        /// </summary>
        protected void SetComponentVariantList()
        {
            string getVariantList = "api/odoo/GetProductVariantList?productName=" + Uri.EscapeDataString(OdooProductName ?? "");
            ApiResponse apiResponse = JsonConvert.DeserializeObject<ApiResponse>(OdooUtility.CallWebApi(getVariantList, Method.GET, null).ToString());
            if (apiResponse.Status != 200) throw new TORTELIOException.TORTELIOException("Product variants of " + OdooProductName + " not found", apiResponse.Status);
            VariantList = JsonConvert.DeserializeObject<List<OdooProductVariantVM>>(apiResponse.Data.ToString())
                .OrderBy(o => o.Variant)
                .ToList();
        }
    }
}
