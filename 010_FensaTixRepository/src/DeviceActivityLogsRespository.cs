using FensaTix.Utility;
using MongoDB.Bson;
using MongoDB.Driver;

namespace FensaTix.Repository
{
    /// <summary>
    /// The device activity logs other than allocations, one document each in the MongoDB collection "deviceactivitylog".
    /// </summary>
    public class DeviceActivityLogsRespository
    {
        private const string COLLECTION_NAME = "deviceactivitylog";
        private const string DB_NAME = "dbo";
        private readonly IMongoCollection<BsonDocument> collection;

        public DeviceActivityLogsRespository()
        {
            collection = MongoDBUtility.GetDatabase(DB_NAME).GetCollection<BsonDocument>(COLLECTION_NAME);
        }

        public void Create(DeviceActivityLog entity)
        {
            collection.InsertOne(entity.ToBsonDocument());
        }
    }
}
