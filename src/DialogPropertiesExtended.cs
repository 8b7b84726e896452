/*
 * Subclass of the dialog properties that adds a Works flag, true by default, and hands every
 * constructor argument unchanged to the base.
 */
using System;
using Zenlevel.HOG.UI;

[Serializable]
public class DialogPropertiesExtended : DialogProperties
{
	public bool Works = true;

	public DialogPropertiesExtended(DialogPriority priority, bool hideOnForegroundLost = false, bool suppressPrefabProperties = false)
	  : base(priority, hideOnForegroundLost, suppressPrefabProperties)
	{
	}
}
