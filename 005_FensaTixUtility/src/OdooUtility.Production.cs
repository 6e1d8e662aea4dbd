using System;
using System.Collections.Generic;
using FensaTix.TORTELIOException;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Service.ViewModel;
using ApiResponse = VelbeMex.ViewModel.ApiResponse;

namespace FensaTix.Utility
{
    /// <summary>
    /// The production line's calls to the Odoo bridge: the variants of a manufacturing order's product, the devices in
    /// ready stock, and the stock events of device serials.
    /// </summary>
    public partial class OdooUtility
    {
        /// <summary>
        /// The variants of the product that the manufacturing order makes, each a JSON object (ID, Variant, Prefix,
        /// CharacterCount, AfterPrefixCount, ProductVariantName and, when the ERP has one, ProductType).
        /// </summary>
        public static List<dynamic> GetProductDetailWithManufacturingOrder(string manufacturingOrder)
        {
            ApiResponse apiResponse = Call("api/odoo/GetProductDetailWithManufacturingOrder?manufacturingOrder=" + Uri.EscapeDataString(manufacturingOrder), Method.GET, null);
            if (apiResponse.Status != 200) throw new NotFoundException("Manufacturing Order " + manufacturingOrder);
            return JArray.Parse(apiResponse.Data.ToString()).ToObject<List<JObject>>().ConvertAll(variant => (dynamic)variant);
        }

        /// <summary>
        /// The stock rows (Serial, ReadyStock, ...) the ERP holds for the serials; with FilterReadyStock only those in
        /// ready stock. Null when the ERP gives no list.
        /// </summary>
        public static List<object> CheckDeviceReadyStock(List<string> serials, bool FilterReadyStock)
        {
            ApiResponse apiResponse = Call("api/odoo/CheckDeviceReadyStock?filterReadyStock=" + FilterReadyStock.ToString().ToLower(), Method.POST, serials);
            if (apiResponse.Status != 200) throw new TORTELIOException.TORTELIOException("Ready stock check failed: " + apiResponse.Error, apiResponse.Status);
            return apiResponse.Data == null ? null : JsonConvert.DeserializeObject<List<object>>(apiResponse.Data.ToString());
        }

        /// <summary>
        /// Records each stock event (commissioned, QC passed, ...) on its device serial in the ERP.
        /// </summary>
        public void UpsertDeviceSerial(List<ActionLogViewModel> actionLogs)
        {
            ApiResponse apiResponse = Call("api/odoo/UpsertDeviceSerial", Method.POST, actionLogs);
            if (apiResponse.Status != 200) throw new TORTELIOException.TORTELIOException("Device serial update failed: " + apiResponse.Error, apiResponse.Status);
        }

        private static ApiResponse Call(string route, Method method, object payload)
        {
            return JsonConvert.DeserializeObject<ApiResponse>(CallWebApi(route, method, payload).ToString())
                ?? throw new TORTELIOException.TORTELIOException("Odoo bridge " + route + " gave no answer");
        }
    }
}
