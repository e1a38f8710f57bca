/*
 * Seeds one code record per city on first start, then gives every city a new random six-digit key
 * each UTC midnight. A background task started in the constructor polls once a second against
 * _triggerDate. Dispose cancels the loop through the shared token source. The keys written here
 * are what GameController's leaderboard route looks up.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SyreVik.Models;

namespace SyreVik.Services
{
    public class CodeGenerationService : IDisposable
    {
        /// <summary>
        /// InitKeys uses the entry count as the range of enum values. Each Cities value from 0
        /// upward needs an entry, or the indexer throws.
        /// </summary>
        public readonly Dictionary<Cities, string> citiesTranslation = new()
        {
            { Cities.MoscowRedRose, "Москва, Красная Роза" },
            { Cities.MoscowCity, "Москва, Москва-Сити" },
            { Cities.MoscowSkolkovo, "Москва, Сколково" },
            { Cities.SaintPetersburg, "Санкт-Петербург" },
            { Cities.Yekaterinburg, "Екатеринбург" },
            { Cities.Novosibirsk, "Новосибирск" },
            { Cities.Kazan, "Казань" },
            { Cities.Innopolis, "Иннополис" },
            { Cities.RostovOnDon, "Ростов-На-Дону" },
            { Cities.NizhnyNovgorod, "Нижний Новгород" },
            { Cities.Simferopol, "Симферополь" },
            { Cities.Vladivostok, "Владивосток" },
            { Cities.Krasnodar, "Краснодар" },
            { Cities.Samara, "Самара" },
            { Cities.Chelyabinsk, "Челябинск" },
            { Cities.Perm, "Пермь" },
            { Cities.Tula, "Тула" },
            { Cities.Sochi, "Сочи" },
            { Cities.Ufa, "Уфа" },
            { Cities.Krasnoyarsk, "Красноярск" },
            { Cities.Tumen, "Тюмень" },
            { Cities.Voronezh, "Воронеж" },
            { Cities.Minsk, "Минск" },
            { Cities.Serbia, "Сербия" } 
        };
        
        private readonly DatabaseService _databaseService;
        private readonly ILogger<CodeGenerationService> _logger;
        /// <summary>
        /// Polled by the background loop; Dispose cancels it to end the loop.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Next rotation instant, moved forward a day only after a rotation succeeds.
        /// </summary>
        private DateTime _triggerDate;
        
        public CodeGenerationService(DatabaseService databaseService, ILogger<CodeGenerationService> logger)
        {
            _cts = new CancellationTokenSource();
            _databaseService = databaseService;
            _logger = logger;

            // 00:00:00 сегодняшнего дня + 1 день
            _triggerDate = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0) + TimeSpan.FromDays(1);
            _logger.LogInformation("дата и время следующей смены: " + _triggerDate.ToShortDateString() + ", " + _triggerDate.ToShortTimeString());
            
            // Runs detached from the constructor. An empty code table means first start, so
            // records are created and keyed at once rather than at midnight.
            Task.Run(async () =>
            {
                var citiesCodes = await _databaseService.GetCitiesCodesAsync();
                
                if (citiesCodes.Count == 0)
                {
                    await InitKeys();
                    await UpdateCityCodes();
                }
                
                // Polls every second, so rotation happens within about a second of the trigger.
                while (!_cts.Token.IsCancellationRequested)
                {
                    // если дата и время совпадают, обновляем код
                    if (DateTime.UtcNow > _triggerDate)
                    {
                        _logger.LogWarning("смена кода (" + DateTime.UtcNow.ToShortTimeString() + ")");
                        
                        try
                        {
                            await UpdateCityCodes();
                            // The trigger advances by exactly one day instead of being recomputed
                            // from now. After a three-day outage the trigger is still in the past
                            // after one step, so rotation repeats on the following polls until it
                            // passes the current time.
                            _triggerDate += TimeSpan.FromDays(1);
                        }
                        catch (Exception e)
                        {
                            // _triggerDate остаётся прежней: смена повторится через секунду
                            _logger.LogError(e, "смена кода не удалась");
                        }
                    }
                    
                    await Task.Delay(1000);
                }
            });
        }

        /// <summary>
        /// Creates one record per dictionary entry with an admin key from 0 to 999999. The key
        /// field is left for UpdateCityCodes to set.
        /// </summary>
        public async Task InitKeys()
        {
            for (var i = 0; i < citiesTranslation.Count; i++)
            {
                var key = (Cities)i;
                await _databaseService.CreateAsync(new CityUniqueCode
                {
                    cityEnum = key,
                    city = citiesTranslation[key],
                    adminKey = RandomNumberGenerator.GetInt32(0, 1000000)
                });
            }
        }
        
        /// <summary>
        /// Gives each stored city a key from 100000 to 999999. The new keys are unique among
        /// themselves and never equal to any city's adminKey.
        /// </summary>
        private async Task UpdateCityCodes()
        {
            List<int> codesInUse = new List<int>();
            
            var citiesCodes = await _databaseService.GetCitiesCodesAsync();

            for (int i = 0; i < citiesCodes.Count; i++)
            {
                var randomCode = RandomNumberGenerator.GetInt32(100000, 1000000);
                // Redraws until the value is unused. With a few dozen cities among 900000 values
                // this rarely loops.
                while (codesInUse.Contains(randomCode) || citiesCodes.Exists(c => c.adminKey == randomCode))
                {
                    randomCode = RandomNumberGenerator.GetInt32(100000, 1000000);
                    await Task.Yield();
                }

                citiesCodes[i].key = randomCode;
                codesInUse.Add(randomCode);
                // Records are saved one at a time. A failure partway leaves some cities rotated;
                // the loop's catch then retries the whole pass a second later.
                await _databaseService.UpdateAsync(citiesCodes[i]);
            }
        }
        
        /// <summary>
        /// Stops the background loop. The token is checked only between polls, so an iteration
        /// already running finishes first.
        /// </summary>
        public void Dispose()
        {
            _cts.Cancel();
            _cts.Dispose();
            _cts = null;
        }
    }
}
