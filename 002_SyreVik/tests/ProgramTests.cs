/*
 * Checks the authorization and game routes against the fixture's server. It covers six-digit city
 * keys, player and admin sign-in, the admin secret code, refusal of wrong codes and of
 * non-loopback callers, finishing the quest on the tenth game, the ranked finisher text, tag
 * replacement, and error statuses. Results are checked partly over HTTP and partly by reading
 * clients straight from the database. Each test that writes uses its own city, because the class
 * shares one database.
 */
using System;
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
        /// Loads every client from the database and keeps one city's, so tests can read isAdmin, id
        /// and the finish date without a route.
        /// </summary>
        private async Task<List<Client>> ClientsOf(Cities city) =>
            (await new DatabaseService().GetClientsAsync()).FindAll(c => c.city == city);

        [Fact]
        public void StartSetsEachCityADistinctSixDigitKey()
        {
            Assert.Equal(24, _program.Codes.Select(c => c.cityEnum).Distinct().Count());
            Assert.Equal(24, _program.Codes.Select(c => c.key).Distinct().Count());
            // Keys must have six digits, 100000 to 999999 inclusive; admin keys are not
            // range-checked here.
            Assert.All(_program.Codes, c => Assert.InRange(c.key, 100000, 999999));
        }

        [Fact]
        public async Task PlayerSignsInWithTheCityKey()
        {
            Assert.Equal(HttpStatusCode.OK, await _program.StatusOf($"/Auth/{_program.City(Cities.Kazan).key}"));
            // The player key must create exactly one Kazan client, and that client is not an
            // admin.
            Assert.False(Assert.Single(await ClientsOf(Cities.Kazan)).isAdmin);
        }

        [Fact]
        public async Task AdminSignsInWithTheCityAdminKey()
        {
            // The admin key on the admin route must create exactly one Ufa client, flagged as
            // admin.
            Assert.Equal(HttpStatusCode.OK, await _program.StatusOf($"/Auth/admin/{_program.City(Cities.Ufa).adminKey}"));
            Assert.True(Assert.Single(await ClientsOf(Cities.Ufa)).isAdmin);
        }

        [Fact]
        public async Task SecretCodeIsTheCityAdminKey()
        {
            // The route takes the city's enum number, not a key, and returns the admin key as a
            // JSON number.
            Assert.Equal(_program.City(Cities.Minsk).adminKey,
                await _program.Http.GetFromJsonAsync<int>($"/Auth/secretcode/{(int)Cities.Minsk}"));
        }

        [Fact]
        public async Task AuthRefusesWrongCodes()
        {
            var city = _program.City(Cities.Serbia);
            // A code no city has gives 403. A real code on the wrong route, such as the admin key
            // on the player route or the reverse, gives 404.
            Assert.Equal(HttpStatusCode.Forbidden, await _program.StatusOf("/Auth/-1"));
            Assert.Equal(HttpStatusCode.NotFound, await _program.StatusOf($"/Auth/{city.adminKey}"));
            Assert.Equal(HttpStatusCode.Forbidden, await _program.StatusOf("/Auth/admin/-1"));
            Assert.Equal(HttpStatusCode.NotFound, await _program.StatusOf($"/Auth/admin/{city.key}"));
            // City number 99 must answer 400.
            Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf("/Auth/secretcode/99"));
            // A client that presents a non-loopback address must get 403 from both the code list
            // and the secret code route.
            var remote = _program.ClientFrom(IPAddress.Parse("192.0.2.7"));
            Assert.Equal(HttpStatusCode.Forbidden, (await remote.GetAsync("/Auth/all")).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await remote.GetAsync($"/Auth/secretcode/{(int)Cities.Serbia}")).StatusCode);
            // None of the refused calls may have created a Serbia client.
            Assert.Empty(await ClientsOf(Cities.Serbia));
        }

        [Fact]
        public async Task TenthFoundGameFinishesTheQuestWithThePlace()
        {
            await _program.Http.GetAsync($"/Auth/{_program.City(Cities.Perm).key}");
            var id = Assert.Single(await ClientsOf(Cities.Perm)).id;

            // Games 0 to 8 each answer 400 while fewer than ten distinct games are found.
            for (var game = 0; game < 9; game++)
                Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf($"/Game/find?id={id}&game={game}"));
            // Repeating game 0 still answers 400, so only a new tenth game can finish the quest.
            Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf($"/Game/find?id={id}&game=0"));
            // Game 9, the tenth distinct game, answers with the body "1" and sets the client's
            // finish date.
            Assert.Equal("1", await _program.Http.GetStringAsync($"/Game/find?id={id}&game=9"));
            Assert.NotNull(Assert.Single(await ClientsOf(Cities.Perm)).gameFinishedDate);
        }

        [Fact]
        public async Task BestListsTheCityFinishersByFinishTime()
        {
            // Inserts the late finisher first, so the ranking must come from finish times, not
            // insertion order. Both game lists are empty, so game count cannot decide the order.
            var early = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            var late = new DateTime(2026, 1, 2, 11, 0, 0, DateTimeKind.Utc);
            foreach (var finished in new[] { late, early })
                await new DatabaseService().CreateAsync(new Client { city = Cities.Sochi, games = new List<Games>(), gameFinishedDate = finished });

            var text = await _program.Http.GetStringAsync($"/Game/best/{_program.City(Cities.Sochi).key}");
            // Place 1 must show the early finish and place 2 the late one, with date and time in
            // the current culture's short formats.
            Assert.Contains($"1 - закончил(а) квест {early.ToShortDateString()} в {early.ToShortTimeString()}", text);
            Assert.Contains($"2 - закончил(а) квест {late.ToShortDateString()} в {late.ToShortTimeString()}", text);
        }

        [Fact]
        public async Task AddingATagOfAGameTheCityHasUpdatesIt()
        {
            // Tags are read here by the city's enum number, not by a key.
            var route = $"/Game/tags/{(int)Cities.Tula}";
            await _program.Http.PostAsJsonAsync("/Game/tags/add", new Tag { game = Games.Duck, description = "first", city = Cities.Tula });
            var tag = Assert.Single(await _program.Http.GetFromJsonAsync<List<Tag>>(route));
            Assert.Equal("first", tag.description);

            // A second tag for the same game and city replaces the first: the list still holds one
            // tag, now with the new description.
            await _program.Http.PostAsJsonAsync("/Game/tags/add", new Tag { game = Games.Duck, description = "second", city = Cities.Tula });
            Assert.Equal("second", Assert.Single(await _program.Http.GetFromJsonAsync<List<Tag>>(route)).description);
        }

        [Fact]
        public async Task GameRoutesAnswerErrors()
        {
            // An unknown client id gives 404. Tumen has a key but no clients, so its best list
            // gives 400. An unknown key gives 404. Tumen has no tags, so its tag list gives 404.
            Assert.Equal(HttpStatusCode.NotFound, await _program.StatusOf("/Game/find?id=nobody&game=1"));
            Assert.Equal(HttpStatusCode.BadRequest, await _program.StatusOf($"/Game/best/{_program.City(Cities.Tumen).key}"));
            Assert.Equal(HttpStatusCode.NotFound, await _program.StatusOf("/Game/best/-1"));
            Assert.Equal(HttpStatusCode.NotFound, await _program.StatusOf($"/Game/tags/{(int)Cities.Tumen}"));
        }
    }
}
