/*
 * Navbar targets; None is -1, so Storymap takes the zero value.
 */
namespace Zenlevel.HOG.UI.Metagame
{
    public enum NavbarDestination
    {
        None = -1,
        Storymap,
        Shop,
        Quests,
        Locations,
        Settings,
        ChapterSelection,
        Characters
    }
}
