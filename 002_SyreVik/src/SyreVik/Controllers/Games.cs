/*
 * Ten quest games; collecting all ten completes the quest.
 */
namespace SyreVik.Controllers;

public enum Games
{
    Surprise = 0,
    Excursion = 1,
    MasterClass = 2,
    Entertainment = 3,
    Sport = 4,
    Kids = 5,
    GoodDeeds = 6,
    Mask = 7,
    Duck = 8,
    Butterfly = 9
}
