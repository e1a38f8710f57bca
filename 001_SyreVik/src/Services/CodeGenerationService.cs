/*
 * Seeds the city code collection on first run. When the collection is empty, it walks the city
 * name table, draws a four-digit key and admin key for each city and inserts one record per city.
 * Construction starts this work on a background task and returns before it completes. Each new
 * code is checked against every code already drawn, so no two records share a key or admin key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MongoDB.Bson;
using SyreVik.Models;

namespace SyreVik.Services
{
    public class CodeGenerationService : IDisposable
    {
        /// <summary>
        /// Drives seeding: one record is written per entry, so a Cities member missing here gets no
        /// codes. The values become the stored city names.
        /// </summary>
        public readonly Dictionary<Cities, string> citiesTranslation = new()
        {
            {Cities.MoscowRedRose, "Москва Красная роза"},
            {Cities.MoscowCity, "Москва Сити"},
            {Cities.MoscowSkolkovo, "Москва Сколково"},
            {Cities.SaintPetersburg, "Санкт - Петербург"},
            {Cities.Yekaterinburg, "Екатеринбург"},
            {Cities.Novosibirsk, "Новосибирск"},
            {Cities.Kazan, "Казань"},
            {Cities.Innopolis, "Иннополис"},
            {Cities.RostovOnDon, "Ростов - на - Дону"},
            {Cities.NizhnyNovgorod, "Нижний Новгород"},
            {Cities.Simferopol, "Симферополь"},
            {Cities.Vladivostok, "Владивосток"},
            {Cities.Krasnodar, "Краснодар"},
            {Cities.Samara, "Самара"},
            {Cities.Chelyabinsk, "Челябинск"},
            {Cities.Perm, "Пермь"},
            {Cities.Tula, "Тула"},
            {Cities.Sochi, "Сочи"},
            {Cities.Ufa, "Уфа"},
            {Cities.Krasnoyarsk, "Красноярск"},
            {Cities.Tumen, "Тюмень"},
            {Cities.Voronezh, "Воронеж"},
            {Cities.Minsk, "Минск"},
            {Cities.Serbia, "Сербия"}
        };

        public CodeGenerationService()
        {
            // The task is not awaited, so callers cannot tell when seeding has finished.
            Task.Run(InitKeys);
        }

        public async Task InitKeys()
        {
            var databaseService = new DatabaseService();

            async Task<List<CityUniqueCode>> InitDataBase()
            {
                var resultCitiesCodes = await GetResultList();
                
                foreach (var cityTranslation in citiesTranslation)
                {
                    var cityCode = new CityUniqueCode
                    {
                        key = GenerateRandomCode(resultCitiesCodes),
                        cityEnum = cityTranslation.Key,
                        city = citiesTranslation[cityTranslation.Key]
                    };
                    // Adding the record before drawing adminKey puts its new key in the collision
                    // list, so adminKey can never equal the same city's key.
                    resultCitiesCodes.Add(cityCode);
                    cityCode.adminKey = GenerateRandomCode(resultCitiesCodes);
                    await databaseService.CreateAsync(cityCode);
                }


                return resultCitiesCodes;
            }
            
            var citiesCodes = await databaseService.GetCitiesCodesAsync();
            // Seeding happens only on an empty collection, so existing codes are never
            // regenerated.
            if (!citiesCodes.Any())
                await InitDataBase();
        }

        private async Task<List<CityUniqueCode>> GetResultList()
        {
            var databaseService = new DatabaseService();

            var citiesCodes = await databaseService.GetCitiesCodesAsync();
            var result = citiesCodes.Any() ? citiesCodes : new List<CityUniqueCode>();

            return result;
        }

        private int GenerateRandomCode(List<CityUniqueCode> resultCitiesCodes)
        {
            // The upper bound is exclusive, giving 1000 to 9999. A draw that matches any key or
            // adminKey in the list is redrawn by recursion. With 24 cities, at most 48 of the 9000
            // values are taken, so retries are rare.
            int random = RandomNumberGenerator.GetInt32(1000, 10000);
            var any = resultCitiesCodes.Any(c => c.key == random || c.adminKey == random);

            if (any)
                return GenerateRandomCode(resultCitiesCodes);

            return random;
        }

        public void Dispose()
        {
        }
    }

    public enum Cities
    {
        MoscowRedRose,
        MoscowCity,
        MoscowSkolkovo,
        SaintPetersburg,
        Yekaterinburg,
        Novosibirsk,
        Kazan,
        Innopolis,
        RostovOnDon,
        NizhnyNovgorod,
        Simferopol,
        Vladivostok,
        Krasnodar,
        Samara,
        Chelyabinsk,
        Perm,
        Tula,
        Sochi,
        Ufa,
        Krasnoyarsk,
        Tumen,
        Voronezh,
        Minsk,
        Serbia
    }
}
