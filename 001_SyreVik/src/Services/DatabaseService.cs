/*
 * Routes model objects to their MongoDB collections by runtime type. Callers use one CreateAsync
 * or UpdateAsync for clients, city codes and tags, plus one read per collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyreVik.Models;

namespace SyreVik.Services
{
    public class DatabaseService
    {
        public async Task CreateAsync<T>(T data)
        {
            // The switch matches on the runtime type, so any other type matches no case and the
            // call completes without writing anything.
            switch (data)
            {
                case Models.Client client:
                    await MongoService.Client.AddMongoAsync(client);
                    break;
                case CityUniqueCode code:
                    await MongoService.CityUniqueCodes.AddMongoAsync(code);
                    break;
                case Tag tag:
                    await MongoService.Tags.AddMongoAsync(tag);
                    break;
            }
        }

        public async Task<List<Models.Client>> GetClientsAsync() =>
            await MongoService.Client.GetMongoAsync();

        public async Task<List<Tag>> GetTagsAsync() =>
            await MongoService.Tags.GetMongoAsync();

        public async Task<List<CityUniqueCode>> GetCitiesCodesAsync() =>
            await MongoService.CityUniqueCodes.GetMongoAsync();
        
        /// <summary>
        /// Each case passes the object's own id as the key to update, so the id must already be
        /// set. Unknown types are ignored here as in CreateAsync.
        /// </summary>
        public async Task UpdateAsync<T>(T data)
        {
            switch (data)
            {
                case Models.Client client:
                    await MongoService.Client.UpdateMongoAsync(client.id, client);
                    break;
                case CityUniqueCode code:
                    await MongoService.CityUniqueCodes.UpdateMongoAsync(code.id, code);
                    break;
                case Tag tag:
                    await MongoService.Tags.UpdateMongoAsync(tag.id, tag);
                    break;
            }
        }
    }
}
