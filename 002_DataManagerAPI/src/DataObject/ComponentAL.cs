/*
 * Shared base for component activity-log data objects. A subclass's pullData fills Data, using
 * UnwrapNestedJson on the parsed rows. GetData then maps each row to an ActivityLogOutputVM.
 */
using AutoMapper;
using DataManagerAPI.Databases;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.ViewModels.DataObject;
using LoggingManagers.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DataManagerAPI.DataObject
{
    public abstract class ComponentAL : DataObjectInterface
    {
        /// <summary>
        /// Stays unset until a subclass's pullData succeeds, and GetData maps whatever it holds.
        /// </summary>
        public List<ComponentActivityLog> Data;

        public override object GetData()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<ComponentActivityLog, ActivityLogOutputVM>()
                .ForMember(d => d.Component, o => o.MapFrom(s => s.ComponentType))
                .ForMember(d => d.DateTime, o => o.MapFrom(s => s.__time.ToString("yyyy'-'MMM'-'dd' 'HH':'mm")))
            .ForMember(d => d.Activity, o => o.MapFrom(s => Enum.GetName(typeof(LoggingManagers.Helper.Action), s.Action)))
            .ForMember(d => d.Descriptions, o => o.MapFrom(s => JsonConvert.SerializeObject(s.ActionDetails)))
            .ForMember(d => d.Warehouse, o => o.MapFrom(s => ((Enum)(WarehouseLocation)s.Location).GetEnumDescription()))
                .ForMember(d => d.UpdatedBy, o => o.MapFrom(s => s.OdooUserName));
            });
            var mapper = config.CreateMapper();
            return mapper.Map<List<ComponentActivityLog>, List<ActivityLogOutputVM>>(Data);
        }

        /// <summary>
        /// A string token that trims to text starting with "{" and ending with "}" and parses as
        /// JSON is replaced in place. For example, the value "{\"x\":1}" becomes the object {x:1}.
        /// Recursion then goes into the new object, so deeper embedded strings are unwrapped too. A
        /// root string has no parent to replace it in, and text that fails to parse stays a string.
        /// </summary>
        protected static void UnwrapNestedJson(JToken node)
        {
            if (node.Type == JTokenType.String && node.Parent != null)
            {
                var text = ((string)node).Trim();
                if (text.StartsWith("{") && text.EndsWith("}"))
                {
                    JToken inner;
                    try { inner = JToken.Parse(text); }
                    catch (JsonReaderException) { return; }
                    node.Replace(inner);
                    node = inner;
                }
            }
            // The children are copied first because Replace changes the collection being walked.
            foreach (var child in node.Children().ToList())
                UnwrapNestedJson(child);
        }
    }
}
