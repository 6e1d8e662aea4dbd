/*
 * Writes each device allocation log as its own document in a MongoDB collection; the collection
 * handle is resolved once in the constructor and reused by every Create call on the instance.
 */
using FensaTix.Utility;
using MongoDB.Bson;
using MongoDB.Driver;

namespace FensaTix.Repository
{
    /// <summary>
    /// The device allocation logs, one document each in the MongoDB collection "deviceallocationactivitylog".
    /// </summary>
    public class DeviceAllocationActivityLogsRepository
    {
        private const string COLLECTION_NAME = "deviceallocationactivitylog";
        private const string DB_NAME = "dbo";
        private readonly IMongoCollection<BsonDocument> collection;

        public DeviceAllocationActivityLogsRepository()
        {
            collection = MongoDBUtility.GetDatabase(DB_NAME).GetCollection<BsonDocument>(COLLECTION_NAME);
        }

        public void Create(DeviceAllocationLog entity)
        {
            // Nothing is returned, so a failed insert reaches the caller only as the driver's
            // exception.
            collection.InsertOne(entity.ToBsonDocument());
        }
    }
}
