/*
 * Serializable state config entry for story map components, keyed by StorybeatState.
 */
using System;
using Zenlevel.HOG.UI;
using UnityEngine;

[Serializable]
public class StoryMapComponentStateConfigEntry : AStateBasedConfigEntry<StorybeatState>
{
	
}
