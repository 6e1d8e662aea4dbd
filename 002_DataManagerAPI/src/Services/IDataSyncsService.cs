using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DataManagerAPI.Models;
using Microsoft.EntityFrameworkCore;
using DataManagerAPI.ViewModels;
using DataManagerAPI.Databases.RetailCamControlPanel;
using DataManagerAPI.EnumItem;
using Newtonsoft.Json;

namespace DataManagerAPI.Services
{
    /// <summary>
    /// Repository contract for DataSyncs, the queue of values to be passed between servers. There
    /// is no update method, so a change is made by deleting the record and creating a new one.
    /// </summary>
    public interface IDataSyncsService 
    {
        /// <summary>
        /// Get the object of DataSyncs
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        DataSyncs GetDataSync(Expression<Func<DataSyncs, bool>> where);

        /// <summary>
        /// Get all objects of DataSyncs
        /// </summary>
        /// <returns></returns>
        IEnumerable<DataSyncs> GetAllDataSyncs();

        /// <summary>
        /// Get list of DataSyncs based on conditions
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        IEnumerable<DataSyncs> GetDataSyncs(Expression<Func<DataSyncs, bool>> where);

        /// <summary>
        /// Create DataSync magic quick one for Data Sync
        /// </summary>
        /// <param name="DataType"></param>
        /// <param name="Value"></param>
        bool CreateDataSync(DataSyncType DataType, string Value, string ServerGuid, string ReferenceKey, string SpecificDataType = "");

        /// <summary>
        /// Create DataSync
        /// </summary>
        /// <param name="model"></param>
        string CreateDataSync(DataSyncs model);

        /// <summary>
        /// Delete DataSyncs
        /// </summary>
        /// <param name="model"></param>
        void DeleteDataSyncs(DataSyncs model);

        /// <summary>
        /// Delete list of DataSyncs
        /// </summary>
        /// <param name="model"></param>
        void DeleteDataSyncs(List<DataSyncs> model);

        //for based off the "CreateDataSync" and with DataSyncDefaultValue list to determine the default value
        List<DataSyncs> GetDefaultDataSyncValue(List<DataSyncs> DataSyncList);

        /// <summary>
        /// Check Is DataSyncs exist
        /// </summary>
        /// <param name="DatabaseGuid"></param>
        /// <param name="ReferenceKey"></param>
        /// <param name="DataType"></param>
        /// <returns></returns>
        bool IsDataSyncs(string DatabaseGuid, string ReferenceKey, string DataType);
    }


}
