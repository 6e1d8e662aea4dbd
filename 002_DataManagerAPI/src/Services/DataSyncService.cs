/*
 * Records pending data-sync entries in the DataSyncs table and lets them be exported, checked and
 * marked as synced. Every insert first goes through GetDefaultDataSyncValue, which fills a missing
 * entry time and ActionFrom and resets IsSync to false, so each new row starts unsynced.
 * GenerateCentralServerDataSyncFile writes one server Guid's unsynced rows to a text file and
 * returns its path with the root replaced by CentralServerControlUrl. UpdateDataSyncToSyncFlag
 * later flags rows as synced by matching a composite key of data type, entry time and server Guid.
 * ProcessClientServerDataSyncDataType and ProcessClientServerDataSyncFlag pass pending entries for
 * a data type and reference key through UpdateRespectiveDataType, and most public methods report
 * failure through their return value instead of throwing.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.Helpers;
using DataManagerAPI.ViewModels;
using DataManagerAPI.EnumItem;
using static LoggingManagers.Helper.VariableExtension;

namespace DataManagerAPI.Services
{
    public class DataSyncService : IDataSyncsService
    {
        private readonly IServerIdentificationsService serverIdentificationsService;
        private readonly IFfserversService ffserversService;

        /// <summary>
        /// The context every query and save here goes through; rows returned by GetDataSyncs stay
        /// tracked by it, which is how the flag updates below reach the database on save.
        /// </summary>
        private readonly RetailCamControlPanelContext retailCamControlPanelContext = new RetailCamControlPanelContext();
        public DataSyncService(RetailCamControlPanelContext retailCamControlPanelContext)
        {
            this.retailCamControlPanelContext = new RetailCamControlPanelContext();
        }

        // get single datasyncs
        public DataSyncs GetDataSync(Expression<Func<DataSyncs, bool>> where)
        {
            return retailCamControlPanelContext.DataSyncs.Where(where).FirstOrDefault();
        }

        // get default datasyncs
        public List<DataSyncs> GetDefaultDataSyncValue(List<DataSyncs> DataSyncList)
        {
            // Changes each item in place and returns the same list, so callers see the defaults on
            // their own objects; an entry whose EntryDateTime is still DateTime.MinValue gets the
            // current UTC time, one already set keeps it, and IsSync is forced to false even if
            // the caller set it true.
            DataSyncList.ForEach(x =>
            {
                x.EntryDateTime = (x.EntryDateTime == default(DateTime)) ? DateTime.UtcNow : x.EntryDateTime;
                x.ActionFrom = (string.IsNullOrEmpty(x.ActionFrom)) ? serverIdentificationsService.ThisServer().Guid : x.ActionFrom;
                x.IsSync = false;
            });
            return DataSyncList;
        }

        // create datasyncs for all client servers
        public string CreateDataSyncForAllClientServer(DataSyncs model)
        {
            List<DataSyncs> DataSyncList = new List<DataSyncs>();
            DataSyncList.Add(model);
            // One entry per server returned by GetFfserverLite is created with ServerGuid set to
            // that server's Guid; the server whose Guid equals the literal below is skipped.
            var ffserver = ffserversService.GetFfserverLite().ToList();
            ffserver.ForEach(s =>
            {
                if(s.ServerGuid != "36E75A14-4908-439B-ACE0-1658BE480864")
                {
                    model = GetDefaultDataSyncValue(DataSyncList).FirstOrDefault();
                    model.ServerGuid = s.ServerGuid;
                    CreateDataSync(model);
                }
            });
            // Always returns an empty string, whatever was created.
            return "";
        }

        // get single datasyncs
        public DataSyncs GetDataSyncsById(long  id)
        {
            return retailCamControlPanelContext.DataSyncs.Where(s => s.Id == id).FirstOrDefault();
        }

        // get all dataSyncs
        public IEnumerable<DataSyncs> GetAllDataSyncs()
        {
            return retailCamControlPanelContext.DataSyncs;
        }

        // get DataSyncs
        public IEnumerable<DataSyncs> GetDataSyncs(Expression<Func<DataSyncs, bool>> where)
        {
            return retailCamControlPanelContext.DataSyncs.Where(where);
        }

        /// <summary>
        /// DataType is the enum's description, with SpecificDataType appended after an underscore
        /// when given; for example description Area with Room gives Area_Room. IsDataSyncs depends
        /// on this layout and compares only the part before the first underscore. Any failure
        /// yields false instead of an exception.
        /// </summary>
        public bool CreateDataSync(DataSyncType DataType, string Value, string ServerGuid, string ReferenceKey,string SpecificDataType = "")
        {
            var result = false;
            try
            {
                var DataTypeValue = "";
                DataTypeValue = DataType.GetEnumDescription();
                if (!string.IsNullOrEmpty(SpecificDataType))
                {
                    DataTypeValue = DataTypeValue + "_" + SpecificDataType;
                }
                CreateDataSync(new DataSyncs
                {
                    DataType = DataTypeValue,
                    Value = Value,
                    ServerGuid = ServerGuid,
                    ReferenceKey = ReferenceKey
                });
                result = true;
            }
            catch
            {

            }
            return result;
            
        }

        //create  datasyncs
        public string CreateDataSync(DataSyncs model)
        {
            // The single entry is wrapped in a list so it receives the same defaults as batch
            // inserts before it is added and saved.
            List<DataSyncs> DataSyncList = new List<DataSyncs>();
            DataSyncList.Add(model);
            model = GetDefaultDataSyncValue(DataSyncList).FirstOrDefault();
            retailCamControlPanelContext.DataSyncs.Add(model);
            SaveDataSyncs();
            return "";
        }

        //create  datasyncs
        public void CreateDataSyncList(List<DataSyncs> model)
        {
            // Defaults are applied to the caller's own objects before the range is added, so every
            // row is stored with IsSync false.
            model =  GetDefaultDataSyncValue(model);
            retailCamControlPanelContext.DataSyncs.AddRange(model);
            SaveDataSyncs();
        }

        //delete dataSyncs
        public void DeleteDataSyncs(DataSyncs model)
        {
            retailCamControlPanelContext.DataSyncs.Remove(model);
            SaveDataSyncs();
        }



        //delete dataSyncs
        public void DeleteDataSyncs(List<DataSyncs> model)
        {
            retailCamControlPanelContext.DataSyncs.RemoveRange(model);
            SaveDataSyncs();
        }
        //save dataSyncs
        public void SaveDataSyncs()
        {
            // Commits all pending changes tracked by the shared context, including any left by
            // earlier calls.
            retailCamControlPanelContext.SaveChanges();
        }

        public GenerateFileResponse GenerateCentralServerDataSyncFile(string DatabaseGuid)
        {
            var result = new GenerateFileResponse();
            try
            {
                // Only rows for the given server Guid that are not yet synced are exported.
                List<DataSyncs> DataSyncList = GetDataSyncs(w => w.ServerGuid == DatabaseGuid
                && w.IsSync == false).ToList();

                if (DataSyncList.Count() > 0)
                {
                    // The name ends with the UTC time as yyyyMMddHHmmss, so two calls in the same
                    // second produce the same name; the file goes in a folder named after the Guid
                    // under DataSyncFilePath.
                    var fileName = "CentralServerDataSync=" + DateTime.UtcNow.ToString("yyyyMMddHHmmss");
                    var filePath = Helpers.Utility.WriteToFile(fileName,
                        Helpers.Utility.ConvertModelToString(DataSyncList, isFormat:false),
                        "txt",
                         Helpers.Utility.DataSyncFilePath + DatabaseGuid + "\\");

                    // Success and a path are set only when the written file exists afterwards;
                    // otherwise IsSuccessful is left unset and no path is returned.
                    if (File.Exists(filePath))
                    {
                        result.IsSuccessful = true;
                        result.FilePath = filePath.Replace(Helpers.Utility.Root(), Helpers.Utility.CentralServerControlUrl);
                    }

                }
                else
                {
                    // No pending rows still counts as success, with no file path.
                    result.IsSuccessful = true;
                }

            }
            catch (Exception e)
            {
                result.ErrorMessage = Helpers.Utility.ProcessExceptionDetails(e);
            }

            return result;
        }

        public bool IsDataSyncs(string DatabaseGuid,string ReferenceKey,string DataType)
        {
            var result = false;
            try
            {
                // Only the part before the first underscore is kept, and it is compared with
                // Contains rather than equality, so Area_Room is reduced to Area and any row whose
                // DataType contains Area matches. A null DataType throws and is caught, giving
                // false.
                if (DataType.Contains("_"))
                {
                    DataType = DataType.Split('_')[0];
                }
                List<DataSyncs> DataSyncList = GetDataSyncs(w => w.ServerGuid == DatabaseGuid
                 && w.ReferenceKey == ReferenceKey
                 && w.DataType.Contains(DataType)
                && w.IsSync == false).ToList();



                if (DataSyncList.Count() > 0)
                {
                    result = true;
                }

            }
            catch (Exception)
            {
            }

            return result;
        }

        public ResponseViewModel UpdateRespectiveDataType(DataSyncs SyncObj, string UpdateDataValue = "")
        {
            var result = new ResponseViewModel();
            try
            {
            }
            catch (Exception)
            {

            }

            return result;
        }


        public DataSyncUpdateCentralServerVM ProcessClientServerDataSyncDataType(DataSyncDistinctKey dataSyncDistinctKey)
        {
            DataSyncUpdateCentralServerVM result = null;
            var ToUpdateList = new List<DataSyncs>();
            try
            {
                // Pending rows for the exact data type and reference key, newest EntryDateTime
                // first; only the newest is passed to UpdateRespectiveDataType, but the whole list
                // is returned for the caller to process.
                ToUpdateList = GetDataSyncs(w=>w.IsSync == false && w.DataType == dataSyncDistinctKey.DataType && w.ReferenceKey == dataSyncDistinctKey.ReferenceKey)
                    .OrderByDescending(o => o.EntryDateTime).ToList();
                if (ToUpdateList.Count() > 0)
                {

                    var response = UpdateRespectiveDataType(ToUpdateList.FirstOrDefault());

                    if (response.IsSuccessful)
                    {
                        var ToUpdateClientServerData = new List<MiscVM>();
                        // A non-empty Data string is parsed as one MiscVM key and value for the
                        // client server.
                        if(!string.IsNullOrEmpty(response.Data))
                        {
                            ToUpdateClientServerData.Add(JsonConvert.DeserializeObject<MiscVM>(response.Data));

                        }
                        result = new DataSyncUpdateCentralServerVM
                        {

                            ToUpdateList = ToUpdateList,
                            ToUpdateClientServerData = ToUpdateClientServerData
                        };
                    }

                }
            }
            catch
            {
            }

            // Null means there was no pending row, the update was unsuccessful, or an exception
            // was swallowed.
            return result;
        }

        public MethodResponse ProcessClientServerDataSyncFlag(DataSyncUpdateCentralServerVM ClientServerDataSyncObj)
        {
            MethodResponse result = new MethodResponse();
            try
            {
                // Flags are set first; the per-entry updates below run whether or not that step
                // succeeded, and IsSuccessful reflects only the flag update.
                var resultUpdate = UpdateDataSyncToSyncFlag(ClientServerDataSyncObj.ToUpdateFlagList);

                ClientServerDataSyncObj.ToUpdateList.ForEach(x =>
                {
                    // Each entry receives the Value of the first MiscVM whose Key equals its
                    // DataType; when there is no match or the list is empty, the overload without
                    // a value is used.
                    var pushValue = ClientServerDataSyncObj.ToUpdateClientServerData.Count() > 0
                                  ? ClientServerDataSyncObj.ToUpdateClientServerData.Where(w => w.Key == x.DataType)
                                                                   .Select(s => s.Value).FirstOrDefault() : "";
                    if (!string.IsNullOrEmpty(pushValue))
                    {
                        UpdateRespectiveDataType(x, pushValue);
                    }
                    else 
                    {
                        UpdateRespectiveDataType(x);

                    }

                });
                result.IsSuccessful = resultUpdate;

            }
            catch (Exception ex)
            {
                result.ErrorMessage = Helpers.Utility.ProcessExceptionDetails(ex);
            }
            return result;

        }


        public bool UpdateDataSyncToSyncFlag(List<string> ToUpdateFlagList)
        {
            var result = false;
            try
            {
                // All unsynced rows are loaded and then filtered in memory against the key list.
                var CentalServerDataSyncList = GetDataSyncs(w => w.IsSync == false).ToList();

                // The key has the form DataType_yyyyMMddHHmmss_ServerGuid; for example Area
                // entered at 12:30:05 for server G gives Area_ followed by the date, 123005 and
                // _G. Rows sharing type, second and server all match the same key.
                var CentalServerDataSyncToUpdateList = CentalServerDataSyncList.Where(w => ToUpdateFlagList.Contains(w.DataType + "_" + w.EntryDateTime.ToString("yyyyMMddHHmmss") + "_" + w.ServerGuid)).ToList();

                CentalServerDataSyncToUpdateList.ForEach(t =>
                {
                    t.IsSync = true;
                    t.UpdatedDateTime = DateTime.UtcNow;
                });
                // Returns true after saving even when no row matched any key; false only when an
                // exception was caught.
                SaveDataSyncs();
                result = true;
            }
            catch (Exception)
            {

            }

            return result;
        }

    }
}
