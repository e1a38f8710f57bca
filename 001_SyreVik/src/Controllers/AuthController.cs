/*
 * Exchanges numeric city codes for registrations. A caller presents a code, the controller loads
 * every city code record, and a match on the plain key registers a client for that city while a
 * match on the admin key registers an admin. Each action builds its own service objects per
 * request and shares no state. Two further actions reveal the codes, but only to loopback callers.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using SyreVik.Models;
using SyreVik.Services;

namespace SyreVik.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class AuthController : ControllerBase
    {
        
        [HttpGet("{code:int}")]
        public async Task<IActionResult> Authorization(int code)
        {
            var databaseService = new DatabaseService();
            DataBaseHandler dataBaseHandler = new DataBaseHandler();

            // The whole code collection is loaded and searched in memory, and Find takes the first
            // record whose key matches.
            var codes = await databaseService.GetCitiesCodesAsync();
            var cityCode = codes.Find(c => c.key == code);
            
            if (cityCode != null)
            {
                await dataBaseHandler.AddNewClient(cityCode.cityEnum);
                return StatusCode(200);
            }

            // A miss is sorted by whether the code exists at all. If the code is some city's admin
            // key, it is reserved but is no key, so the result is 404. A code that belongs to no
            // city gives 403.
            var reservedKeys = new List<int>();
            foreach (var codesKey in codes)
                reservedKeys.AddRange(new int[] { codesKey.key, codesKey.adminKey });
            
            if (!reservedKeys.Contains(code))
                return StatusCode(403);
            
            return StatusCode(404);
        }
        
        [HttpGet("admin/{code:int}")]
        public async Task<IActionResult> AdminAuthorization(int code)
        {
            var databaseService = new DatabaseService();
            DataBaseHandler dataBaseHandler = new DataBaseHandler();

            var codes = await databaseService.GetCitiesCodesAsync();
            // This mirrors Authorization with the roles swapped, so a plain key sent here is
            // reserved but is no admin key, and it ends in 404.
            var cityCode = codes.Find(c => c.adminKey == code);
            
            if (cityCode != null)
            {
                await dataBaseHandler.AddNewAdmin(cityCode.cityEnum);
                return StatusCode(200);
            }
            
            var reservedKeys = new List<int>();
            foreach (var codesKey in codes)
                reservedKeys.AddRange(new int[] { codesKey.key, codesKey.adminKey });
            
            if (!reservedKeys.Contains(code))
                return StatusCode(403);
            
            return StatusCode(404);
        }
        
        [HttpGet("secretcode/{cityId:int}")]
        public async Task<IActionResult> GetAuthorizationCodeAsync(int cityId)
        {                
            if (!IsLocalRequest())
                return StatusCode(403);
            
            var databaseService = new DatabaseService();
            var citiesCodes = await databaseService.GetCitiesCodesAsync();

            foreach (var cityCode in citiesCodes)
            {
                // cityId is cast straight to the enum, so it is the zero-based position of the
                // member in Cities. An id with no matching record falls through to 400.
                if (cityCode.cityEnum == (Cities)cityId)
                {
                    return StatusCode(200, cityCode.adminKey);
                }
            }
            
            return BadRequest();
        }
        
        [HttpGet("all")]
        public async Task<IActionResult> GetAllCodes()
        {
            if (!IsLocalRequest())
                return StatusCode(403);
            
            var databaseService = new DatabaseService();
            
            var citiesCodes = await databaseService.GetCitiesCodesAsync();
            
            return StatusCode(200, citiesCodes);
        }
        
        // the city keys are handed out only to a caller on this machine
        private bool IsLocalRequest() =>
            HttpContext.Connection.RemoteIpAddress is { } address && IPAddress.IsLoopback(address);
    }
}
