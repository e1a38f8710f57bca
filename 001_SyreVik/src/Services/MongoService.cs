/*
 * Opens one shared handle to the SyreVik database on a local MongoDB server and exposes its
 * client, city-code and tag collections. Three generic extension methods work on any of them:
 * insert one document, read a whole collection, and replace a document by id. The static fields
 * are set up together the first time the class is touched.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Driver;
using SyreVik.Models;

namespace SyreVik.Services
{
    public static class MongoService
    {
        private static readonly IMongoDatabase Database =
            new MongoClient("mongodb://localhost:27017").GetDatabase("SyreVik");

        public static readonly IMongoCollection<Models.Client> Client =
            Database.GetCollection<Models.Client>("Client");
        public static readonly IMongoCollection<CityUniqueCode> CityUniqueCodes =
            Database.GetCollection<CityUniqueCode>("CityUniqueCode");
        public static readonly IMongoCollection<Models.Tag> Tags =
            Database.GetCollection<Models.Tag>("Tag");

        public static async Task AddMongoAsync<T>(this IMongoCollection<T> collection, T item) =>
            await collection.InsertOneAsync(item);

        /// <summary>
        /// The empty filter matches every document, so the whole collection is read into one list.
        /// </summary>
        public static async Task<List<T>> GetMongoAsync<T>(this IMongoCollection<T> collection) =>
            await collection.Find(FilterDefinition<T>.Empty).ToListAsync();

        /// <summary>
        /// ObjectId.Parse throws on an id that is not a valid ObjectId string. Without an upsert
        /// option, an id that matches no document leaves the collection unchanged.
        /// </summary>
        public static async Task UpdateMongoAsync<T>(this IMongoCollection<T> collection, string id, T item) =>
            await collection.ReplaceOneAsync(Builders<T>.Filter.Eq("_id", ObjectId.Parse(id)), item);
    }
}
