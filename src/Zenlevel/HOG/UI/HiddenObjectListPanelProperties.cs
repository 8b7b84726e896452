/*
 * Inspector-set panel options that choose reversed or scrambled letters for list entries.
 */
using System;

namespace Zenlevel.HOG.UI
{
	[Serializable]
	public class HiddenObjectListPanelProperties : PanelProperties
	{
		public bool ReverseLetters;

		public bool ScrambleLetters;
	}
}
