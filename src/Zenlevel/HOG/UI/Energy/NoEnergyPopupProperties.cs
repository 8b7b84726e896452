/*
 * Popup properties with a ShopCategory field that defaults to Energy, passing false to the
 * DialogProperties constructor.
 */
using Zenlevel.HOG.Shop;
using System;

namespace Zenlevel.HOG.UI.Energy
{

	[Serializable]
	public class NoEnergyPopupProperties : DialogProperties
	{
		public ShopCategory ShopCategory = ShopCategory.Energy;

		public NoEnergyPopupProperties() : base(false)
		{
		}
	}
}
