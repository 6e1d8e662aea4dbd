/*
 * Stores and lists verification activity log entries in a MongoDB collection. It converts between
 * SiteVerificationActivityLog and a private document model through an AutoMapper mapper built once
 * in the constructor. Create maps an entry to the document model and inserts it; GetAll loads
 * every document and maps each one back.
 */
using AutoMapper;
using FensaTix.Database;
using FensaTix.Utility;
using LoggingManagers.Helper;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaTix.Repository
{
    public class DeviceVerificationActivityLogsRepository
    {
        private const string COLLECTION_NAME = "deviceverificationactivitylog";
        private const string DB_NAME = "dbo";
        private readonly IMongoCollection<DeviceVerificationActivityLogMongoModel> collection;
        private readonly Mapper mapper;

        public DeviceVerificationActivityLogsRepository()
        {
            collection = MongoDBUtility.GetDatabase(DB_NAME).GetCollection<DeviceVerificationActivityLogMongoModel>(COLLECTION_NAME);
            mapper = AutoMapperUtility.CreateMapper<SiteVerificationActivityLog, DeviceVerificationActivityLogMongoModel>(true);
        }

        public List<SiteVerificationActivityLog> GetAll()
        {
            // The match-all filter pulls the entire collection into memory before mapping, so the
            // cost grows with the number of stored entries.
            return collection.Find(c => true).ToList().Select(c => mapper.Map<SiteVerificationActivityLog>(c)).ToList();
        }

        public void Create(SiteVerificationActivityLog entity)
        {
            collection.InsertOne(mapper.Map<DeviceVerificationActivityLogMongoModel>(entity));
        }

        private class DeviceVerificationActivityLogMongoModel
        {
            /// <summary>
            /// Kept as an ObjectId in the database and exposed here as its string form.
            /// </summary>
            [BsonId]
            [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
            public string Id { get; set; }
            public string ServerGuid { get; set; }
            public long BranchId { get; set; }
            public DateTime Time { get; set; }
            public LoggingManagers.Helper.Action Action { get; set; }
            public string ActionDetails { get; set; }
        }
    }
}
