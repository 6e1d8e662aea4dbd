using FensaTix.Utility;
using MongoDB.Bson;
using MongoDB.Driver;

namespace FensaTix.Repository
{
    /// <summary>
    /// The user activity logs, one document each in the MongoDB collection "useractivitylog".
    /// </summary>
    public class UserActivityLogsRepository
    {
        private const string COLLECTION_NAME = "useractivitylog";
        private const string DB_NAME = "dbo";
        private readonly IMongoCollection<BsonDocument> collection;

        public UserActivityLogsRepository()
        {
            collection = MongoDBUtility.GetDatabase(DB_NAME).GetCollection<BsonDocument>(COLLECTION_NAME);
        }

        public void Create(UserActivityLog entity)
        {
            collection.InsertOne(entity.ToBsonDocument());
        }
    }
}
