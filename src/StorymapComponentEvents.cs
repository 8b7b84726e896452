using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.GameMode;


/// <summary>
/// Gets dispatched when the storymap should be refreshed to check for new Unlocks
/// </summary>
public class OnStorybeatUnlocked : ASignal<Unlock>
{

}

/// <summary>
/// Gets dispatched when a chapter is unlocked
/// </summary>
public class OnChapterUnlocked : ASignal<Unlock>
{

}
