/*
 * Serves the game side of the program. Clients report the tags they find, and anyone holding a
 * city code can list that city's tags or its clients ranked by finds. New tags are stored with an
 * id made by the server. Lookups go through DataBaseHandler and DatabaseService, which are created
 * fresh in each action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using MongoDB.Bson;
using SyreVik.Models;
using SyreVik.Services;

namespace SyreVik.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class GameController : ControllerBase
    {
        [HttpGet("find")]
        public async Task<IActionResult> OnClientFindTag([FromQuery] string id, [FromQuery] Games game)
        {
            var dataBaseHandler = new DataBaseHandler();
            var client = await dataBaseHandler.GetClientAsync(id);
            // An unknown id gives 400 before games is touched, and games must be non-null for the
            // Contains check.
            if (client == null)
                return BadRequest();

            if (client.games.Contains(game))
                return Ok();
            
            // A repeat find returns 200 with no write. Surprise finds are acknowledged but never
            // recorded, so they add nothing to the ranking count.
            if (game != Games.Surprise)
                await dataBaseHandler.UpdateClientTagsAsync(id, game);
            
            return StatusCode(200);
        }
        
        [HttpGet("best/{key:int}")]
        public async Task<IActionResult> GetBestClientsInCity(int key)
        {                
            var databaseService = new DatabaseService();
            var clients = await databaseService.GetClientsAsync();
            var citiesCodes = await databaseService.GetCitiesCodesAsync();

            foreach (var cityCode in citiesCodes)
            {
                if (cityCode.key == key)
                {
                    var cityClients = new List<Client>();
                    
                    foreach (var client in clients)
                        if (client.city == cityCode.cityEnum)
                            cityClients.Add(client);

                    var sortedClientsInCity = new List<Client>();
                    
                    // This is a selection sort, most games first: each pass takes the client with
                    // the largest count and removes it. The strict < keeps the earlier client on
                    // ties, so counts [2, 5, 5] come out as the first 5, then the second 5, then
                    // 2. The cost grows with the square of the city's client count.
                    while (cityClients.Count > 0)
                    {
                        Client? bestClient = null;
                        foreach (var cityClient in cityClients)
                            if (bestClient == null || bestClient.games.Count < cityClient.games.Count)
                                bestClient = cityClient;
                        
                        if (bestClient != null)
                        {
                            cityClients.Remove(bestClient);
                            sortedClientsInCity.Add(bestClient);
                        }
                    }

                    return StatusCode(200, sortedClientsInCity);
                }
            }
            
            return BadRequest();
        }
        
        [HttpGet("tags/{code:int}")]
        public async Task<IActionResult> GetTags(int code)
        {                
            var databaseService = new DatabaseService();
            var citiesCodes = await databaseService.GetCitiesCodesAsync();

            foreach (var cityCode in citiesCodes)
            {
                // Either of a city's two codes unlocks its tags.
                if (cityCode.key == code || cityCode.adminKey == code)
                {
                    var databaseHandler = new DataBaseHandler();
                    return Ok(await databaseHandler.GetCityTagAsync(cityCode.cityEnum));
                }
            }

            return BadRequest();
        }
        
        [HttpPost("tags/add")]
        public async Task SetTags([FromBody] Tag tag)
        {
            var databaseService = new DatabaseService();
            // Any id sent in the body is overwritten, so each post inserts a new tag rather than
            // replacing an existing one.
            tag.id = ObjectId.GenerateNewId().ToString();
            
            await databaseService.CreateAsync(tag);
        }
    }
}
