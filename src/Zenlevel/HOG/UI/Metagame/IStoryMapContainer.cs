/*
 * Contracts for story map entries with index, selection, unlock check and rect, and for StoryBeat
 * holders.
 */
using UnityEngine;

using Zenlevel.HOG.Inventory.Items;

namespace Zenlevel.HOG.UI.Metagame
{
    public interface IStoryMapComponent
    {
        int IndexInStorymap { get; }
        bool Selected { get; set; }
        bool IsUnlocked();
        RectTransform RectTransform { get; }
    }

    public interface IStoryBeat
    {
        StoryBeat StoryBeat { get; }
    }
}
