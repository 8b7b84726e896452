/*
 * Holds the console view's references and, each time the view is enabled, waits one frame and then
 * scrolls the container so its bottom edge is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Zenlevel.HOG.CheatMenu
{
	public class ConsoleLoggerBinder : MonoBehaviour
	{
		public RectTransform Container;
		public Button CloseBtn;
		public Button ClearBtn;
		public Button MailBtn;

		void OnEnable()
		{
			StartCoroutine(YieldToScrollDown());
		}

		IEnumerator YieldToScrollDown()
		{
			yield return null;
			Container.anchoredPosition = new Vector2(Container.anchoredPosition.x,
				Container.rect.height - (Container.parent as RectTransform).rect.height);
		}
	}
}
