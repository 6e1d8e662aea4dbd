/*
 * Fetches raw call-detail rows from asteriskcdrdb.cdr for a date range and reshapes them for
 * output. pullData stores every column of each call from Start through the end of the End day.
 * GetData maps those rows to PL02VM, renaming src, dst, dcontext and disposition to Source,
 * Destination, Type and Status.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using Newtonsoft.Json;
using DataManagerAPI.Databases;
using DataManagerAPI.EnumItem;
using DataManagerAPI.Helpers;
using DataManagerAPI.Service;
using DataManagerAPI.ViewModels;
using DataManagerAPI.ViewModels.DataObject;
using NodaTime;
using NodaTime.Extensions;
using QRCoder;

namespace DataManagerAPI.DataObject
{
    public class PL02 : DataObjectInterface
    {
        private List<PhoneLog> Data;

        public override MetricGroup? MetricGrouping
        {
            get { return null; }
        }
        public override void pullData(ObjectPayload payload, AccessToken token)
        {
            QueryResultVM output;

            var selectString = "";
                
                // There is no filter on LastApp or Disposition here, unlike PL01, so every call in
                // the range is returned.
                selectString += $"SELECT * FROM asteriskcdrdb.cdr WHERE calldate >= '{payload.Time.Start:yyyy-MM-dd}' and calldate <= '{payload.Time.End:yyyy-MM-dd} 23:59:59'";
             
            dbiMysql dbObj = new dbiMysql();
            output = dbObj.QueryData(selectString);
            if (output.IsSuccessful)
            {
                Data = JsonConvert.DeserializeObject<List<PhoneLog>>(output.ResultData);
            }
            else
            {
                // When the query fails, the error is thrown and Data keeps whatever it held
                // before.
                if (output.ErrorMessage != "")
                    throw new Exception(output.ErrorMessage);
                else
                    throw new Exception("Invalid SQL Query");
            }
        }

        public override Object GetData()
        {
            // The mapper is rebuilt on every call. DateTime is written as yyyy-MM-ddTHH:mm:ss with
            // no offset.
            var config = new MapperConfiguration(cfg => {
                cfg.CreateMap<PhoneLog, PL02VM>()
                .ForMember(d => d.DateTime, o => o.MapFrom(s => s.calldate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss")))
                .ForMember(d => d.Source, o => o.MapFrom(s => s.src))
                .ForMember(d => d.Destination, o => o.MapFrom(s => s.dst))
                .ForMember(d => d.Type, o => o.MapFrom(s => s.dcontext))
                .ForMember(d => d.Status, o => o.MapFrom(s => s.disposition));
            });
            IMapper iMapper = config.CreateMapper();
            return iMapper.Map<List<PhoneLog>, List<PL02VM>>(Data);
        }
    }


    }
