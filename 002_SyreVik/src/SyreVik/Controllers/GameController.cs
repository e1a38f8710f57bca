/*
 * Exposes HTTP endpoints for a city quest. A client records each game found until ten distinct
 * games mark completion and stamp a UTC finish time. Finish times then rank clients within their
 * city, both for the finisher and for the per-city leaderboard. The leaderboard is reached through
 * a city's rotating numeric key. Tags are stored per game and city and listed by city. All state
 * goes through DatabaseService, which is reloaded on each request.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SyreVik.Models;
using SyreVik.Services;

namespace SyreVik.Controllers;

[ApiController]
[Route("[controller]")]
public class GameController : ControllerBase
{
    private readonly DatabaseService _databaseService;
    private readonly ILogger<GameController> _logger;
    public GameController(DatabaseService databaseService, ILogger<GameController> logger)
    {
        _databaseService = databaseService;
        _logger = logger;
    }


    /// <summary>
    /// Returns 404 for an unknown client and 400 if the game was already recorded. Otherwise it
    /// saves the game. The result is a rank only when this add brings the client to ten games; any
    /// other count answers 400 even though the game was stored.
    /// </summary>
    [HttpGet("find")]
    public async Task<IActionResult> OnClientFindTag([FromQuery] string id, [FromQuery] Games game)
    {
        var clients = await _databaseService.GetClientsAsync();
        var client = clients.Find(x => x.id == id);
        if (client == null)
            return NotFound();
        if (client.games.Contains(game))
            return BadRequest();
        client.games.Add(game);
        await _databaseService.UpdateAsync(client);

        // Duplicates are rejected above, so ten means ten distinct games, one per Games value when
        // the ids stay in range.
        if (client.games.Count == 10)
        {
            client.gameFinishedDate = DateTime.UtcNow;
            await _databaseService.UpdateAsync(client);
            
            // The list is fetched again after the update so the new finish date takes part in the
            // ordering.
            clients = await _databaseService.GetClientsAsync();
            var bestClients = clients
                .Where(x => x.gameFinishedDate != null && x.city == client.city)
                .OrderBy(x => x.gameFinishedDate).ToList();

            // The 1-based position comes from the date-ordered same-city list. For example, two
            // earlier finishers in the city make this client's answer 3. The lookup and IndexOf
            // use objects from the same freshly loaded list.
            return Ok(bestClients.IndexOf(clients.Find(x => x.id == id)) + 1);
        }
        
        return BadRequest();
    }

    /// <summary>
    /// The route key matches CityUniqueCode.key, the six-digit value that CodeGenerationService
    /// replaces daily, so an old key stops resolving after rotation.
    /// </summary>
    [HttpGet("best/{key:int}")]
    public async Task<IActionResult> GetBestClientsInCity(int key)
    {
        var sb = new StringBuilder();
        var cities = await _databaseService.GetCitiesCodesAsync();
        var city = cities.Find(x => x.key == key);

        if (city == null)
            return NotFound();

        var clients = await _databaseService.GetClientsAsync();
        var bestClients = clients
            .Where(x => x.gameFinishedDate != null && x.city == city.cityEnum)
            .OrderBy(x => x.gameFinishedDate).ToList();

        if (bestClients.Count == 0) return BadRequest("В городе " + city.city + " ещё нет игроков, завершивших квест");
        
        sb.AppendLine($"количество игроков, завершивших квест в городе {city.city}:\n");
        foreach (var client in bestClients)
        {
            // Each row is numbered by its position in the date-ordered list. The Value access
            // cannot fail, since the filter keeps only clients with a finish date.
            sb.AppendLine($"{bestClients.IndexOf(client) + 1} - закончил(а) квест {client.gameFinishedDate.Value.ToShortDateString()} в {client.gameFinishedDate.Value.ToShortTimeString()}");
        }

        return Ok(sb.ToString());
    }

    [HttpGet("tags/{cityId:int}")]
    public async Task<IActionResult> GetTags(int cityId)
    {
        // The integer is cast with no range check. An id outside Cities matches no tag and ends in
        // 404.
        var city = (Cities)cityId;
        var result = await _databaseService.GetTagsAsync();
        if (result == null) return NotFound();
        
        var tags = result
            .Where(x => x.city == city).ToList();

        if (tags.Count == 0)
            return NotFound();
            
        return Ok(tags);
    }

    /// <summary>
    /// Upserts by the (game, city) pair. A new pair is created, while an existing one takes the
    /// stored record's id, so the update replaces that record instead of adding a second one.
    /// </summary>
    [HttpPost("tags/add")]
    public async Task SetTags([FromBody]Tag tag)
    {
        var tagsInUse = await _databaseService.GetTagsAsync();
        if (tagsInUse == null)
        {
            await _databaseService.CreateAsync(tag);
            return;
        }
        if (tagsInUse.Any(x => x.game == tag.game && x.city == tag.city) == false)
        {
            await _databaseService.CreateAsync(tag);
        }
        else
        {
            tag.id = tagsInUse.Find(x => x.game == tag.game && x.city == tag.city).id;
            await _databaseService.UpdateAsync(tag);
        }
    }
}
