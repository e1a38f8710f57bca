/*
 * Wraps one DatabaseService with client and tag operations. AddNewClient and AddNewAdmin both
 * store a client for a city with an empty game list, and differ only in the isAdmin flag. Every
 * lookup loads all clients or all tags and then filters them in memory.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyreVik.Controllers;
using SyreVik.Models;

namespace SyreVik.Services
{
    public class DataBaseHandler
    {
        private readonly DatabaseService _databaseService = new DatabaseService();

        public async Task AddNewClient(Cities city) =>
            await _databaseService.CreateAsync(new Client { city = city, games = new List<Games>() });

        public async Task AddNewAdmin(Cities city) =>
            await _databaseService.CreateAsync(new Client { city = city, games = new List<Games>(), isAdmin = true });

        public async Task<Client> GetClientAsync(string id) =>
            (await _databaseService.GetClientsAsync()).Find(c => c.id == id);

        /// <summary>
        /// Reads the client, adds the game to its list in memory, then writes the whole client back
        /// through UpdateAsync.
        /// </summary>
        public async Task UpdateClientTagsAsync(string id, Games game)
        {
            var client = await GetClientAsync(id);
            client.games.Add(game);
            await _databaseService.UpdateAsync(client);
        }

        /// <summary>
        /// FindAll returns an empty list, not null, when the city has no tags.
        /// </summary>
        public async Task<List<Tag>> GetCityTagAsync(Cities city) =>
            (await _databaseService.GetTagsAsync()).FindAll(t => t.city == city);
    }
}
