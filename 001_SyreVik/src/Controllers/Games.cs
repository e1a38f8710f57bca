/*
 * Declares ten values, numbered 0 for Surprise through 9 for Butterfly by their order.
 */
namespace SyreVik.Controllers
{
    public enum Games
    {
        Surprise,
        Excursion,
        MasterClass,
        Entertainment,
        Sport,
        Kids,
        GoodDeeds,
        Mask,
        Duck,
        Butterfly,
    }
}
