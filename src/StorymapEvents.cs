/*
 * Declares the story map signals: navigating to a chapter, centering on a beat index with a float
 * value, and a chapter unlock.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using UnityEngine;


public class NavigateToChapterSignal : ASignal<Chapter>
{
}

public class CenterOnBeatIndexSignal : ASignal<int, float>
{
}

public class ChapterUnlockedSignal : ASignal
{
}
