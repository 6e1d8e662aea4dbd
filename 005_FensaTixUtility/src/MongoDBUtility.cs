using DataManagerAPI.Stubs;
using MongoDB.Driver;

namespace FensaTix.Utility
{
    /// <summary>
    /// The MongoDB databases of the activity logs. No MongoDB server runs here: the databases are the stand-in's
    /// (stubs/lib/MongoDBStandIn.cs), which keeps each collection's documents on this machine.
    /// </summary>
    public static class MongoDBUtility
    {
        public static IMongoDatabase GetDatabase(string databaseName)
        {
            return MongoDBStandIn.GetDatabase(databaseName);
        }
    }
}
