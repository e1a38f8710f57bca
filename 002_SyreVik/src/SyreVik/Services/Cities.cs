/*
 * Locations taking part in the quest, stored on clients, tags and city codes.
 */
namespace SyreVik.Services
{
    /// <summary>
    /// Values run 0 to 23 without gaps. InitKeys relies on this when it casts each index 0..Count-1
    /// to a city.
    /// </summary>
    public enum Cities
    {
        MoscowRedRose = 0,
        MoscowCity = 1,
        MoscowSkolkovo = 2,
        SaintPetersburg = 3,
        Yekaterinburg = 4,
        Novosibirsk = 5,
        Kazan = 6,
        Innopolis = 7,
        RostovOnDon = 8,
        NizhnyNovgorod = 9,
        Simferopol = 10,
        Vladivostok = 11,
        Krasnodar = 12,
        Samara = 13,
        Chelyabinsk = 14,
        Perm = 15,
        Tula = 16,
        Sochi = 17,
        Ufa = 18,
        Krasnoyarsk = 19,
        Tumen = 20,
        Voronezh = 21,
        Minsk = 22,
        Serbia = 23
    }
}
