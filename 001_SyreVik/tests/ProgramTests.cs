/*
 * Drives the game routes over HTTP through a fixture shared by the whole class. The tests cover
 * the city codes set at start, signing in with a city key, recording found games, ranking a city's
 * clients, listing tags by either key, and error statuses. All tests see one database, so each
 * test that writes uses its own city: Perm, Sochi or Tula.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using SyreVik.Controllers;
using SyreVik.Models;
using SyreVik.Services;
using Xunit;

namespace SyreVik.Tests
{
    public class ProgramTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture _program;

        public ProgramTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// Asks for the best list by the city's player key rather than its enum number, and reads
        /// the answer as clients.
        /// </summary>
        private async Task<List<Client>> BestOf(Cities city) =>
            await _program.Http.GetFromJsonAsync<List<Client>>($"/Game/best/{_program.City(city).key}");

        [Fact]
        public void StartStoresEachCityDistinctFourDigitKeys()
        {
            // Requires 24 distinct cities with 24 distinct keys. Both the key and the admin key
            // must fall within four digits, 1000 to 9999 inclusive.
            Assert.Equal(24, _program.Codes.Select(c => c.cityEnum).Distinct().Count());
            Assert.Equal(24, _program.Codes.Select(c => c.key).Distinct().Count());
            Assert.All(_program.Codes, c => Assert.InRange(c.key, 1000, 9999));
            Assert.All(_program.Codes, c => Assert.InRange(c.adminKey, 1000, 9999));
        }

        [Fact]
        public async Task FindAddsANewGameOnlyOnce()
        {
            // Signing in with Perm's key must create that city's only client, whose id is then
            // read from the best list.
            await _program.Http.GetAsync($"/Auth/{_program.City(Cities.Perm).key}");
            var id = Assert.Single(await BestOf(Cities.Perm)).id;

            // All three calls answer OK, yet the client ends with Excursion alone: neither the
            // repeat nor Surprise is added.
            foreach (var game in new[] { Games.Excursion, Games.Excursion, Games.Surprise })
                Assert.Equal(HttpStatusCode.OK, await _program.StatusOf($"/Game/find?id={id}&game={game}"));
            Assert.Equal(new[] { Games.Excursion }, Assert.Single(await BestOf(Cities.Perm)).games);
        }

        [Fact]
        public async Task BestListsTheCityClientsMostGamesFirst()
        {
            // Writes two Sochi clients straight to the database, with one and three games. The
            // best list must then show the three-game client first.
            foreach (var games in new[] { new List<Games> { Games.Duck }, new List<Games> { Games.Duck, Games.Mask, Games.Kids } })
                await new DatabaseService().CreateAsync(new Client { city = Cities.Sochi, games = games });

            Assert.Equal(new[] { 3, 1 }, (await BestOf(Cities.Sochi)).Select(c => c.games.Count));
        }

        [Fact]
        public async Task TagsAddedAreListedByKeyAndAdminKey()
        {
            var city = _program.City(Cities.Tula);
            // The post's response is not checked; the reads below assume the tag was stored.
            await _program.Http.PostAsJsonAsync("/Game/tags/add", new Tag { game = Games.Duck, description = "duck", city = Cities.Tula });

            // Tula's player key and its admin key must each list the same single tag, with a
            // non-null id.
            foreach (var code in new[] { city.key, city.adminKey })
            {
                var tag = Assert.Single(await _program.Http.GetFromJsonAsync<List<Tag>>($"/Game/tags/{code}"));
                Assert.Equal("duck", tag.description);
                Assert.NotNull(tag.id);
            }
            // Tumen has no tags, so its list comes back empty rather than as an error.
            Assert.Empty(await _program.Http.GetFromJsonAsync<List<Tag>>($"/Game/tags/{_program.City(Cities.Tumen).key}"));
        }

        [Fact]
        public async Task GameRoutesAnswerErrors()
        {
            // An unknown client id, and key -1 on the best and tags routes, each must answer 400.
            Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf("/Game/find?id=nobody&game=1"));
            Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf("/Game/best/-1"));
            Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf("/Game/tags/-1"));
        }
    }
}
