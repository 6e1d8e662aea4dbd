/*
 * Turns flattened Plywood query results, given as a JSON array of rows, into SiteArea1mData
 * records, and turns the records held in Data into FCVM view models. MapPlywoodData parses the
 * rows as dynamic objects and copies named keys onto typed fields, using Field to build each key
 * lookup. GetData maps whatever list Data currently holds, reformatting the timestamp on the way.
 */
using AutoMapper;
using DataManagerAPI.ViewModels.DataObject;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;

namespace DataManagerAPI.DataObject
{
    public abstract class FC : DataObjectInterface
    {
        /// <summary>
        /// Source list that GetData maps; GetData does not fill it.
        /// </summary>
        public List<SiteArea1mData> Data;

        public override object GetData()
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<SiteArea1mData, FCVM>()
                    .ForMember(d => d.DateTime, o => o.MapFrom(s => s.DateTime.HasValue ? s.DateTime.Value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss") : null));
            });
            var mapper = config.CreateMapper();
            return mapper.Map<List<SiteArea1mData>, List<FCVM>>(Data);
        }

        public List<SiteArea1mData> MapPlywoodData(string FlattenPlywoodResultJsonString)
        {
            var result = new List<SiteArea1mData>();
            try
            {
                // Each JSON object becomes an ExpandoObject, so the code reads columns by key
                // rather than through fixed properties.
                var rows = JsonConvert.DeserializeObject<List<ExpandoObject>>(FlattenPlywoodResultJsonString);
                var config = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<ExpandoObject, SiteArea1mData>()
                        .ForMember(d => d.DateTime, o => o.MapFrom(src => ((IDictionary<string, object>)src).ContainsKey("Time")
                            ? (((IDictionary<string, object>)((IDictionary<string, object>)src)["Time"]).ContainsKey("start")
                                ? ((IDictionary<string, object>)src.First(kvp => kvp.Key == "Time").Value)["start"]
                                : null)
                            : null))
                        .ForMember(d => d.CompanyName, o => o.MapFrom(Field("CompanyId")))
                        .ForMember(d => d.BranchName, o => o.MapFrom(Field("BranchId")))
                        .ForMember(d => d.AreaGroupId, o => o.MapFrom(Field("AreaGroupId")))
                        .ForMember(d => d.AreaName, o => o.MapFrom(Field("AreaId")))
                        .ForMember(d => d.FC01_1_SUM, o => o.MapFrom(Field("FC01_1_Sum")))
                        .ForMember(d => d.FC01_1_AVG, o => o.MapFrom(Field("FC01_1_Avg")))
                        .ForMember(d => d.FC01_1_MIN, o => o.MapFrom(Field("FC01_1_Min")))
                        .ForMember(d => d.FC01_1_MAX, o => o.MapFrom(Field("FC01_1_Max")))
                        .ForMember(d => d.FC02_1_SUM, o => o.MapFrom(Field("FC02_1_Sum")))
                        .ForMember(d => d.FC02_1_AVG, o => o.MapFrom(Field("FC02_1_Avg")))
                        .ForMember(d => d.FC02_1_MIN, o => o.MapFrom(Field("FC02_1_Min")))
                        .ForMember(d => d.FC02_1_MAX, o => o.MapFrom(Field("FC02_1_Max")))
                        .ForMember(d => d.BranchGroupId, o => o.MapFrom(Field("BranchGroupId")));
                });
                var mapper = config.CreateMapper();
                result = mapper.Map<List<ExpandoObject>, List<SiteArea1mData>>(rows);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Returns an expression so that MapFrom can use it. A missing key yields null instead of
        /// throwing.
        /// </summary>
        private static Expression<Func<ExpandoObject, object>> Field(string key)
        {
            return src => ((IDictionary<string, object>)src).ContainsKey(key) ? src.First(kvp => kvp.Key == key).Value : null;
        }
    }
}
