using FensaTix.Database;
using FensaTix.Utility;
using MongoDB.Bson;
using JsonOutputMode = MongoDB.Bson.IO.JsonOutputMode;
using JsonWriterSettings = MongoDB.Bson.IO.JsonWriterSettings;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.Repository
{
    /// <summary>
    /// The DataForSEO keyword runs, in the MongoDB collection data_for_seo_keyword. The API answer is stored as the
    /// document it came as, so every field of it is kept.
    /// </summary>
    public class DataForSEORepository
    {
        private const string COLLECTION_NAME = "data_for_seo_keyword";
        private const string DB_NAME = "dbo";
        private readonly IMongoCollection<DataForSEOMongoModel> collection;

        public DataForSEORepository()
        {
            collection = MongoDBUtility.GetDatabase(DB_NAME).GetCollection<DataForSEOMongoModel>(COLLECTION_NAME);
        }

        public List<DataForSEO> GetAll()
        {
            return collection.Find(c => true).ToList().Select(c => new DataForSEO
            {
                LastRunDateTime = c.LastRunDateTime,
                ApiResponse = c.ApiResponse == null ? null : JsonConvert.DeserializeObject<DataForSEOModel>(c.ApiResponse.ToJson(new JsonWriterSettings { OutputMode = JsonOutputMode.RelaxedExtendedJson }))
            }).ToList();
        }

        public void Create(DataForSEO entity)
        {
            collection.InsertOne(new DataForSEOMongoModel
            {
                LastRunDateTime = entity.LastRunDateTime,
                ApiResponse = entity.ApiResponse == null ? null : BsonDocument.Parse(JsonConvert.SerializeObject(entity.ApiResponse))
            });
        }

        private class DataForSEOMongoModel
        {
            /// <summary>
            /// Stored as an ObjectId; a null Id lets the driver generate one on insert.
            /// </summary>
            [BsonId]
            [BsonRepresentation(BsonType.ObjectId)]
            public string Id { get; set; }
            public DateTime LastRunDateTime { get; set; }
            public BsonDocument ApiResponse { get; set; }
        }
    }
}
