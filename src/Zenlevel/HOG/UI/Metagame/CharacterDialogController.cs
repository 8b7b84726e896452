/*
 * Lists every configured character and hands the chosen one to CharacterDetailsComponent. The list
 * fades out while the details are open and fades back in when they close. The selected character
 * survives repopulating, and scrollRectManager scrolls to it on enable and on each selection.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using System.Collections;
	using Zenlevel.Loca;
	using Config;
	using DG.Tweening;
	using Inventory.Items;
	using UnityEngine;

	public class CharacterDialogController : ADialogScreenController
	{
		[SerializeField] protected ScrollRectManager scrollRectManager;
		[SerializeField] protected CharacterComponent characterComponent;
		[SerializeField] protected CharacterDetailsComponent characterDetailsComponent;
		[SerializeField] protected CanvasGroup canvasGroup;
		Character selectedCharacter = null;

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			characterDetailsComponent.gameObject.SetActive(false);
			canvasGroup.alpha = 1.0f;
			Utils.PopulateList(scrollRectManager.ScrollRect.content, ConfigManager.Instance.NarrativeConfig.CharactersConfig.Characters.Items, characterComponent, (ui, vo) =>
			{
				ui.OnOpenCharacter = OpenCharacter;
				ui.Character = vo.Character;
				// The first populated character becomes the default selection only if nothing was
				// selected before.
				if (selectedCharacter == null)
				{
					selectedCharacter = vo.Character;
				}
			});

		}

		protected override void OnEnable()
		{
			base.OnEnable();
			StartCoroutine(ScrollTo(0));		
		}

		IEnumerator ScrollTo(float speed = 0)
		{
			// Waits one frame so the freshly populated children exist before they are searched.
			yield return null;
			int index = 0;
			for (int i = 0; i < scrollRectManager.ScrollRect.content.childCount; i++)
			{
				var uiElement = scrollRectManager.ScrollRect.content.GetChild(i).GetComponent<CharacterComponent>();
				if (uiElement == null)
					continue;

				// The index counts all children, including ones without a CharacterComponent. It
				// stays 0 when nothing matches.
				if (uiElement.Character.Id == selectedCharacter.Id)
				{
					index = i;
					break;
				}
			}

			scrollRectManager.ScrollTo(index, speed);

		}

		public void OpenCharacter(Character character)
		{
			selectedCharacter = character;
			StartCoroutine(ScrollTo(0.5f));
			canvasGroup.DOFade(0f, 0.5f);
			characterDetailsComponent.OnClose = OnDetailsClosed;
			characterDetailsComponent.Open(character, () =>
			{
				
			});
		}

		public void OnDetailsClosed()
		{
			canvasGroup.DOFade(1f, 0.5f);
		}

		public override void Close()
		{
			// Deactivates the details panel directly, which skips its fade-out and its OnClose
			// callback.
			characterDetailsComponent.gameObject.SetActive(false);
			base.Close();
		}	
	}
}
