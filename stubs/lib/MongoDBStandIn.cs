// Stand-in for a MongoDB server (none can be had here), behind the MongoDB.Driver interfaces IMongoDatabase and
// IMongoCollection<T>: the members the code calls. GetCollection, DropCollection; InsertOne, InsertMany, Find(...).ToList
// (through FindSync / FindAsync, with Sort, Skip and Limit), CountDocuments, Count, EstimatedDocumentCount, DeleteOne,
// DeleteMany, ReplaceOne, each also in its Async and session forms. Each collection's documents are kept on this machine,
// one BSON document a line (canonical extended JSON) in MongoDB/<database>/<collection>.jsonl under Utility.Root(),
// written and read by the driver's own BSON serializers, so [BsonId], ObjectId and the id generators work as against a
// server (an empty id is generated on insert; a repeated _id is refused). Filters run in memory: an expression filter as
// compiled; any other filter rendered to BSON and matched field by field (equality, $and, $or, $eq, $ne, $gt, $gte, $lt,
// $lte, $in, $nin). Any other member throws NotSupportedException.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DataManagerAPI.Helpers;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace DataManagerAPI.Stubs
{
    public static class MongoDBStandIn
    {
        private static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// The folder that holds one subfolder per database.
        /// </summary>
        public static string Folder => Path.Combine(Utility.Root(), "MongoDB");

        public static IMongoDatabase GetDatabase(string databaseName)
        {
            IMongoDatabase database = DispatchProxy.Create<IMongoDatabase, MongoDatabaseProxy>();
            ((MongoDatabaseProxy)(object)database).Namespace = new DatabaseNamespace(databaseName);
            return database;
        }

        internal static object LockOf(string file)
        {
            return Locks.GetOrAdd(Path.GetFullPath(file), _ => new object());
        }

        /// <summary>
        /// The value the member returns: its result as it is, or wrapped in a finished task for an Async member.
        /// </summary>
        internal static object Returned(MethodInfo method, object result)
        {
            if (method.ReturnType == typeof(Task))
            {
                return Task.CompletedTask;
            }
            if (method.ReturnType.IsGenericType && method.ReturnType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(method.ReturnType.GetGenericArguments()[0])
                    .Invoke(null, new[] { result });
            }
            return result;
        }

        /// <summary>
        /// The call's arguments without the session (the stand-in has no sessions), and its name without "Async".
        /// </summary>
        internal static (string Name, object[] Args) Call(MethodInfo method, object[] args)
        {
            ParameterInfo[] parameters = method.GetParameters();
            // The session is dropped, so a write made inside a transaction is kept at once and is
            // not undone when the transaction aborts, unlike on a server.
            object[] rest = parameters.Length > 0 && parameters[0].ParameterType == typeof(IClientSessionHandle) ? args.Skip(1).ToArray() : args;
            string name = method.Name.EndsWith("Async") ? method.Name.Substring(0, method.Name.Length - 5) : method.Name;
            return (name, rest);
        }
    }

    /// <summary>
    /// An IMongoDatabase whose collections are files under MongoDBStandIn.Folder.
    /// </summary>
    public class MongoDatabaseProxy : DispatchProxy
    {
        internal DatabaseNamespace Namespace { get; set; }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            (string name, object[] rest) = MongoDBStandIn.Call(method, args);
            object result;
            switch (name)
            {
                case "get_DatabaseNamespace":
                    return Namespace;
                case "get_Settings":
                    return new MongoDatabaseSettings();
                case "GetCollection":
                    return typeof(MongoCollectionProxy<>).MakeGenericType(method.GetGenericArguments()[0])
                        .GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static)
                        .Invoke(null, new object[] { (IMongoDatabase)(object)this, rest[0] });
                case "DropCollection":
                    string file = MongoCollectionProxy<BsonDocument>.FileOf(Namespace.DatabaseName, (string)rest[0]);
                    lock (MongoDBStandIn.LockOf(file))
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                    result = null;
                    break;
                default:
                    throw new NotSupportedException("The MongoDB stand-in does not serve IMongoDatabase." + method.Name);
            }
            return MongoDBStandIn.Returned(method, result);
        }
    }

    /// <summary>
    /// An IMongoCollection whose documents are the lines of one file.
    /// </summary>
    public class MongoCollectionProxy<TDocument> : DispatchProxy
    {
        private static readonly JsonWriterSettings LineSettings = new JsonWriterSettings { OutputMode = JsonOutputMode.CanonicalExtendedJson, Indent = false };
        private IMongoDatabase database;
        private CollectionNamespace collectionNamespace;
        private string file;
        private IBsonSerializer<TDocument> serializer;

        internal static string FileOf(string databaseName, string collectionName)
        {
            return Path.Combine(MongoDBStandIn.Folder, databaseName, collectionName + ".jsonl");
        }

        internal static IMongoCollection<TDocument> Create(IMongoDatabase database, string collectionName)
        {
            IMongoCollection<TDocument> collection = DispatchProxy.Create<IMongoCollection<TDocument>, MongoCollectionProxy<TDocument>>();
            var proxy = (MongoCollectionProxy<TDocument>)(object)collection;
            proxy.database = database;
            proxy.collectionNamespace = new CollectionNamespace(database.DatabaseNamespace, collectionName);
            proxy.file = FileOf(database.DatabaseNamespace.DatabaseName, collectionName);
            proxy.serializer = BsonSerializer.LookupSerializer<TDocument>();
            return collection;
        }

        private RenderArgs<TDocument> Args => new RenderArgs<TDocument>(serializer, BsonSerializer.SerializerRegistry);

        protected override object Invoke(MethodInfo method, object[] args)
        {
            (string name, object[] rest) = MongoDBStandIn.Call(method, args);
            object result;
            switch (name)
            {
                case "get_CollectionNamespace":
                    return collectionNamespace;
                case "get_Database":
                    return database;
                case "get_DocumentSerializer":
                    return serializer;
                case "get_Settings":
                    return new MongoCollectionSettings();
                case "InsertOne":
                    Insert(new[] { (TDocument)rest[0] });
                    result = null;
                    break;
                case "InsertMany":
                    Insert((IEnumerable<TDocument>)rest[0]);
                    result = null;
                    break;
                case "Find":
                case "FindSync":
                    result = typeof(MongoCollectionProxy<TDocument>).GetMethod(nameof(Find), BindingFlags.NonPublic | BindingFlags.Instance)
                        .MakeGenericMethod(method.GetGenericArguments()[0])
                        .Invoke(this, new[] { rest[0], rest[1] });
                    break;
                case "Count":
                case "CountDocuments":
                    lock (MongoDBStandIn.LockOf(file))
                    {
                        // Any CountOptions argument is not read, so its Skip and Limit do not
                        // narrow the count as they do on a server.
                        result = (long)Match(Load(), (FilterDefinition<TDocument>)rest[0]).Count;
                    }
                    break;
                case "EstimatedDocumentCount":
                    lock (MongoDBStandIn.LockOf(file))
                    {
                        result = (long)Load().Count;
                    }
                    break;
                case "DeleteOne":
                case "DeleteMany":
                    result = Delete((FilterDefinition<TDocument>)rest[0], name == "DeleteOne");
                    break;
                case "ReplaceOne":
                    bool isUpsert = rest[2] is ReplaceOptions replaceOptions ? replaceOptions.IsUpsert : rest[2] is UpdateOptions updateOptions && updateOptions.IsUpsert;
                    result = Replace((FilterDefinition<TDocument>)rest[0], (TDocument)rest[1], isUpsert);
                    break;
                default:
                    throw new NotSupportedException("The MongoDB stand-in does not serve IMongoCollection." + method.Name);
            }
            return MongoDBStandIn.Returned(method, result);
        }

        private IAsyncCursor<TProjection> Find<TProjection>(FilterDefinition<TDocument> filter, FindOptions<TDocument, TProjection> options)
        {
            if (options?.Projection != null)
            {
                throw new NotSupportedException("The MongoDB stand-in does not apply projections.");
            }
            IEnumerable<BsonDocument> found;
            lock (MongoDBStandIn.LockOf(file))
            {
                found = Match(Load(), filter);
            }
            if (options?.Sort != null)
            {
                found = Sort(found, options.Sort.Render(Args));
            }
            if (options?.Skip != null)
            {
                found = found.Skip(options.Skip.Value);
            }
            if (options?.Limit != null && options.Limit.Value != 0)
            {
                found = found.Take(Math.Abs(options.Limit.Value));
            }
            return new ListCursor<TProjection>(found.Select(d => BsonSerializer.Deserialize<TProjection>(d)).ToList());
        }

        private void Insert(IEnumerable<TDocument> documents)
        {
            lock (MongoDBStandIn.LockOf(file))
            {
                List<BsonDocument> stored = Load();
                var lines = new List<string>();
                foreach (TDocument document in documents)
                {
                    BsonDocument bson = ToBson(document, true);
                    if (stored.Any(s => s["_id"].Equals(bson["_id"])))
                    {
                        // A repeated _id gives InvalidOperationException, where the driver throws
                        // MongoWriteException, or MongoBulkWriteException for InsertMany. The
                        // lines are appended only after the loop, so none of the batch is kept,
                        // whereas an ordered insert on a server keeps the documents before the
                        // duplicate.
                        throw new InvalidOperationException("E11000 duplicate key error collection: " + collectionNamespace + " _id: " + bson["_id"]);
                    }
                    stored.Add(bson);
                    lines.Add(bson.ToJson(LineSettings));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllLines(file, lines);
            }
        }

        private DeleteResult Delete(FilterDefinition<TDocument> filter, bool onlyOne)
        {
            lock (MongoDBStandIn.LockOf(file))
            {
                List<BsonDocument> stored = Load();
                List<BsonDocument> matched = Match(stored, filter);
                if (onlyOne)
                {
                    matched = matched.Take(1).ToList();
                }
                stored.RemoveAll(d => matched.Contains(d));
                Save(stored);
                return new DeleteResult.Acknowledged(matched.Count);
            }
        }

        private ReplaceOneResult Replace(FilterDefinition<TDocument> filter, TDocument replacement, bool isUpsert)
        {
            lock (MongoDBStandIn.LockOf(file))
            {
                List<BsonDocument> stored = Load();
                BsonDocument existing = Match(stored, filter).FirstOrDefault();
                if (existing == null)
                {
                    if (!isUpsert)
                    {
                        return new ReplaceOneResult.Acknowledged(0, 0, null);
                    }
                    // An upserted replacement without its own _id gets a new ObjectId, whereas a
                    // server takes the _id from an equality on _id in the filter.
                    BsonDocument inserted = ToBson(replacement, true);
                    stored.Add(inserted);
                    Save(stored);
                    return new ReplaceOneResult.Acknowledged(0, 0, inserted["_id"]);
                }
                BsonDocument bson = ToBson(replacement, false);
                // The replacement's own _id is dropped and the stored one kept, whereas a server
                // refuses a replacement whose _id differs from the stored one.
                bson.Remove("_id");
                bson.InsertAt(0, new BsonElement("_id", existing["_id"]));
                stored[stored.IndexOf(existing)] = bson;
                Save(stored);
                // The modified count is reported as 1 even when the replacement equals the stored
                // document, where a server reports 0.
                return new ReplaceOneResult.Acknowledged(1, 1, null);
            }
        }

        /// <summary>
        /// The document as BSON; for an insert, an empty id is first generated as the driver does, and a document without
        /// an _id gets an ObjectId as the server gives it.
        /// </summary>
        private BsonDocument ToBson(TDocument document, bool forInsert)
        {
            if (forInsert && serializer is IBsonIdProvider idProvider
                && idProvider.GetDocumentId(document, out object id, out Type _, out IIdGenerator idGenerator)
                && idGenerator != null && idGenerator.IsEmpty(id))
            {
                idProvider.SetDocumentId(document, idGenerator.GenerateId(collectionNamespace, document));
            }
            var bson = new BsonDocument();
            using (var writer = new BsonDocumentWriter(bson))
            {
                serializer.Serialize(BsonSerializationContext.CreateRoot(writer), document);
            }
            if (forInsert && !bson.Contains("_id"))
            {
                bson.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            }
            return bson;
        }

        private List<BsonDocument> Load()
        {
            return File.Exists(file)
                ? File.ReadAllLines(file).Where(l => l.Length > 0).Select(BsonDocument.Parse).ToList()
                : new List<BsonDocument>();
        }

        private void Save(List<BsonDocument> documents)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, documents.Select(d => d.ToJson(LineSettings)));
        }

        private List<BsonDocument> Match(List<BsonDocument> stored, FilterDefinition<TDocument> filter)
        {
            if (filter is ExpressionFilterDefinition<TDocument> expressionFilter)
            {
                Func<TDocument, bool> predicate = expressionFilter.Expression.Compile();
                return stored.Where(d => predicate(BsonSerializer.Deserialize<TDocument>(d))).ToList();
            }
            BsonDocument rendered = filter.Render(Args);
            return stored.Where(d => Matches(d, rendered)).ToList();
        }

        private static bool Matches(BsonDocument document, BsonDocument filter)
        {
            foreach (BsonElement element in filter)
            {
                if (element.Name == "$and")
                {
                    if (!element.Value.AsBsonArray.All(f => Matches(document, f.AsBsonDocument))) return false;
                }
                else if (element.Name == "$or")
                {
                    if (!element.Value.AsBsonArray.Any(f => Matches(document, f.AsBsonDocument))) return false;
                }
                else
                {
                    BsonValue value = ValueAt(document, element.Name);
                    bool isOperators = element.Value is BsonDocument operators && operators.ElementCount > 0 && operators.GetElement(0).Name.StartsWith("$");
                    if (isOperators ? !element.Value.AsBsonDocument.All(o => Holds(value, o.Name, o.Value)) : !AreEqual(value, element.Value)) return false;
                }
            }
            return true;
        }

        private static bool Holds(BsonValue value, string op, BsonValue operand)
        {
            switch (op)
            {
                case "$eq": return AreEqual(value, operand);
                case "$ne": return !AreEqual(value, operand);
                // CompareTo also orders values of different BSON types, so $gt 5 can match a
                // string here, while a server compares only values of the same type bracket, such
                // as numbers with numbers.
                case "$gt": return value != null && value.CompareTo(operand) > 0;
                case "$gte": return value != null && value.CompareTo(operand) >= 0;
                case "$lt": return value != null && value.CompareTo(operand) < 0;
                case "$lte": return value != null && value.CompareTo(operand) <= 0;
                case "$in": return operand.AsBsonArray.Any(o => AreEqual(value, o));
                case "$nin": return !operand.AsBsonArray.Any(o => AreEqual(value, o));
                default: throw new NotSupportedException("The MongoDB stand-in does not apply the filter operator " + op);
            }
        }

        /// <summary>
        /// A missing field equals null; an array field equals a value it holds.
        /// </summary>
        private static bool AreEqual(BsonValue value, BsonValue expected)
        {
            if (value == null) return expected.IsBsonNull;
            return value.Equals(expected) || (value is BsonArray array && array.Contains(expected));
        }

        private static BsonValue ValueAt(BsonDocument document, string path)
        {
            BsonValue value = document;
            foreach (string part in path.Split('.'))
            {
                // A dotted path stops at an array, whereas a server also looks into each embedded
                // document of the array, so that a.b matches a document whose a is an array
                // holding one with b.
                if (!(value is BsonDocument d) || !d.TryGetValue(part, out value)) return null;
            }
            return value;
        }

        private static IEnumerable<BsonDocument> Sort(IEnumerable<BsonDocument> documents, BsonDocument sort)
        {
            var comparer = Comparer<BsonValue>.Create((x, y) => (x ?? BsonNull.Value).CompareTo(y ?? BsonNull.Value));
            IOrderedEnumerable<BsonDocument> sorted = null;
            foreach (BsonElement key in sort)
            {
                bool descending = key.Value.ToInt32() < 0;
                Func<BsonDocument, BsonValue> field = d => ValueAt(d, key.Name);
                sorted = sorted == null
                    ? (descending ? documents.OrderByDescending(field, comparer) : documents.OrderBy(field, comparer))
                    : (descending ? sorted.ThenByDescending(field, comparer) : sorted.ThenBy(field, comparer));
            }
            return sorted ?? documents;
        }
    }

    /// <summary>
    /// A cursor over documents already read: one batch holding them all.
    /// </summary>
    internal sealed class ListCursor<T> : IAsyncCursor<T>
    {
        private readonly List<T> documents;
        private int position = -1;

        public ListCursor(List<T> documents)
        {
            this.documents = documents;
        }

        public IEnumerable<T> Current => position == 0 ? documents : throw new InvalidOperationException("Call MoveNext first.");

        public bool MoveNext(CancellationToken cancellationToken = default)
        {
            position++;
            return position == 0;
        }

        public Task<bool> MoveNextAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(MoveNext(cancellationToken));
        }

        public void Dispose()
        {
        }
    }
}
