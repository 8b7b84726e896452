namespace Zenlevel.HOG.Logging
{
    /// <summary>
    /// Explicit numbers 0 to 21 fix each channel's value. New channels start at 22.
    /// </summary>
    public enum LogChannel
    {
        Initialization = 0,
        Gameplay = 1,
        Profile = 2,
        UI = 3,
        AssetBundles = 4,
        Network = 5,
        Pipeline = 6,
        Quests = 7,
        Events = 8,
        ItemDatabase = 9,
        Timer = 10,
        SceneManager = 11,
        Restrictions = 12,
        Shop = 13,
        Tutorial = 14,
        Tracking = 15,
        Audio = 16,
        Ads = 17,
        EventStream = 18,
        FB = 19,
        SocialHTTP = 20,
        StateMachine = 21
    }
}
