/*
 * Serves as the shared xUnit fixture. xUnit runs InitializeAsync once before the class's tests and
 * DisposeAsync after them. The database is dropped before the factory exists, so the app starts on
 * empty collections. Tests reach the app through Http, which presents the loopback address, and
 * use City and StatusOf as shortcuts, while ClientFrom builds clients that present other
 * addresses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using MongoDB.Driver;
using SyreVik.Models;
using SyreVik.Services;
using Xunit;

namespace SyreVik.Tests
{
    // Starts the build's Program on an empty SyreVik database and waits for its 24 city codes.
    public class ProgramFixture : IAsyncLifetime
    {
        private WebApplicationFactory<DatabaseService> _factory;
        public HttpClient Http { get; private set; }
        public List<CityUniqueCode> Codes { get; private set; }

        public async Task InitializeAsync()
        {
            await new MongoClient("mongodb://localhost:27017").DropDatabaseAsync("SyreVik");
            _factory = new WebApplicationFactory<DatabaseService>();
            // Reading _factory.Server inside ClientFrom starts the test host, so the app's startup
            // runs at this point.
            Http = ClientFrom(IPAddress.Loopback);
            // Polls up to 100 times, 100 ms apart (about ten seconds plus request time), until 24
            // codes exist and none has a zero key, which counts as not yet set.
            for (var i = 0; i < 100; i++)
            {
                Codes = await Http.GetFromJsonAsync<List<CityUniqueCode>>("/Auth/all");
                if (Codes.Count == 24 && Codes.All(c => c.key != 0))
                    return;
                await Task.Delay(100);
            }
            throw new TimeoutException("the 24 city codes were not set");
        }

        // The test server gives requests no remote address; the key routes answer only this machine.
        public HttpClient ClientFrom(IPAddress address) =>
            new HttpClient(_factory.Server.CreateHandler(c => c.Connection.RemoteIpAddress = address))
            { BaseAddress = _factory.Server.BaseAddress };

        public async Task DisposeAsync() => await _factory.DisposeAsync();

        /// <summary>
        /// List.Find gives null when no code has that city.
        /// </summary>
        public CityUniqueCode City(Cities city) => Codes.Find(c => c.cityEnum == city);

        /// <summary>
        /// Keeps only the status code; the response body is discarded.
        /// </summary>
        public async Task<HttpStatusCode> StatusOf(string route) => (await Http.GetAsync(route)).StatusCode;
    }
}
