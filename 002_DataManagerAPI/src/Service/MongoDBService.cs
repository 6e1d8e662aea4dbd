/*
 * Saves and reads DataForSEO keyword records through DataForSEORepository, creating a new
 * repository on each call so nothing is kept between calls.
 */
using FensaTix.Database;
using FensaTix.Repository;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace DataManagerAPI.Service
{
    public class MongoDBService : IDataForSEOService
    {
        public MongoDBService()
        {

        }

        /// <summary>
        /// Handles only "data_for_seo_keyword", whose JSON payload is deserialized into DataForSEO
        /// and created. Any other table name, or any exception such as malformed JSON, returns
        /// false.
        /// </summary>
        public async Task<bool> CreateData(string table_name, string payload)
        {
            try { 
                switch (table_name) 
                {
                    case "data_for_seo_keyword":

                    DataForSEORepository DataForSEORepository = new DataForSEORepository();
                    DataForSEO data = JsonConvert.DeserializeObject<DataForSEO>(payload);
                    DataForSEORepository.Create(data);
                    return true;
                }
                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<DataForSEOModel> GetMongoDataForSEO()
        {

            DataForSEORepository DataForSEOMongoDB = new DataForSEORepository();
            List<DataForSEO> DataForSEOList = DataForSEOMongoDB.GetAll();
            // Keeps only records whose LastRunDateTime, converted to local time, falls on today's
            // local date, then returns their ApiResponse values.
            IEnumerable<DataForSEOModel> DataForSEOModel = DataForSEOList.Where(a => a.LastRunDateTime.ToLocalTime().Date == DateTime.Today.Date)
                                    .Select(i => i.ApiResponse);

            return DataForSEOModel.ToList();

        }
    }
}
