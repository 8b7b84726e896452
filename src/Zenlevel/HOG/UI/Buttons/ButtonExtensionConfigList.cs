/*
 * A serializable list entry that holds one button extension asset, and the list type of such
 * entries that a button template iterates.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.UI.Buttons;
using System;
using UnityEngine;

namespace Zenlevel.HOG.UI.Buttons
{
	[Serializable]
	public class ButtonExtensionConfigListEntry : AReorderableListEntry
	{
		[SerializeField]
		private ButtonExtensionConfig extensionConfig;

		public ButtonExtensionConfig ExtensionConfig
		{
			get{return extensionConfig;}
		}
	}

	[Serializable]
	public class ButtonExtensionConfigList : ReorderableList<ButtonExtensionConfigListEntry>
	{
		
	}
}
