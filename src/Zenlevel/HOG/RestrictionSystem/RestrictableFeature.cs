/*
 * Features that can be restricted, from settings and shop to map scrolling and Facebook connect.
 */
namespace Zenlevel.HOG.RestrictionSystem
{
    public enum RestrictableFeature
    {
        None = 0,
        Settings,
        Shop,
        Quests,
        ScrollStoryMap,
        PurchaseCurrencies,
        DragCamera,
        UVFilter,
        ProgressStoryBeat,
        PlayFromWelcomeScreen,
        SceneEffects,
        ConnectToFacebook,
        PurchaseTimerHC,
    }
}
