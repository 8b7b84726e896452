/*
 * Displays one trust reward entry by resolving its item id, loading the item's sprite into the
 * icon and showing the raw amount. If the item cannot be found, the icon and text keep their
 * previous contents.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using Inventory.Items;
	using Model;
	using UI;
	using UnityEngine;
	using UnityEngine.UI;

	public class TrustRewardComponent : MonoBehaviour
	{
		[SerializeField] private Image rewardIcon;
		[SerializeField] private Text rewardAmount;
		private Item item;

		public void Setup(ItemValue trustLevelPackageContent)
		{
			if (ModelManager.Instance.ItemDatabase.TryGetItemById(trustLevelPackageContent.Item, out item))
			{
				SpriteProviderUtils.LoadSprite(rewardIcon, Utils.GetSpriteName(item));
				rewardAmount.text = trustLevelPackageContent.Value.ToString();
			}
		}
	}
}
