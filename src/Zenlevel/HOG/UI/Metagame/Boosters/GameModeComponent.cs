/*
 * Configures one game-mode card for the booster dialog and forwards its play press to the callback
 * given in Setup.
 */
namespace Zenlevel.HOG.UI.Metagame.Boosters
{
	using System;
	using Zenlevel.HOG.GameMode;
	using Zenlevel.HOG.Logging;
	using Zenlevel.HOG.Profile;
	using Zenlevel.Loca;
	using UnityEngine;
	using UnityEngine.UI;

	public class GameModeComponent : MonoBehaviour
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Image thumbnail;
		[SerializeField]
		private Text bonusTitle;
		[SerializeField]
		private Image lockImage;
		[SerializeField]
		private Text buttonLabel;
		[SerializeField]
		private Image buttonIcon;
		[SerializeField]
		private Text buttonAmountLabel;
		[SerializeField]
		private CommonPriceButton commonPriceButton;

		private HOGGameModeType gameModeType;

		private Action<GameModeComponent> action;

		public CommonPriceButton CommonPriceButton
		{
			get
			{
				return commonPriceButton;
			}
		}

		public HOGGameModeType GameModeType
		{
			get
			{
				return gameModeType;
			}
		}

		/// <summary>
		/// An unavailable mode shows the lock, disables the card's own Button and hides the price
		/// button. The cost is still written to that button, so it is current if a later Setup
		/// makes the mode available.
		/// </summary>
		public void Setup(HOGGameModeType gameModeType, bool isAvailable, Action<GameModeComponent> action, int cost)
		{
			SpriteProviderUtils.LoadSprite(icon, Utils.GetSpriteName(gameModeType));
			title.text = Localization.GetLocaText(Utils.GetLocaId(gameModeType));
			// The description key is the mode's loca id with ".description" appended.
			description.text = Localization.GetLocaText(Utils.GetLocaId(gameModeType) + ".description");
			this.action = action;
			lockImage.gameObject.SetActive(!isAvailable);
			GetComponent<Button>().enabled = isAvailable;
			this.commonPriceButton.gameObject.SetActive(isAvailable);
			this.commonPriceButton.SetCost(cost);
			this.gameModeType = gameModeType;
		}

		/// <summary>
		/// Does nothing until Setup has supplied a callback.
		/// </summary>
		public void Play()
		{
			if (action != null)
			{
				action(this);
			}
		}
	}
}
