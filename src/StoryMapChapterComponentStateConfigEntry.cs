/*
 * Serializable config entry keyed by StorybeatChapterState, adding no members of its own.
 */
using Zenlevel.HOG.UI;

[System.Serializable]
public class StoryMapChapterComponentStateConfigEntry : AStateBasedConfigEntry<StorybeatChapterState>
{
}
