/*
 * Notification panel showing a text message. Awake hides both the accept and reject buttons, and
 * the Text setter writes the label directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Metagame
{
	public class QuestNotificationComponent : MonoBehaviour
	{
		[SerializeField]
		private Button acceptBtn;
		[SerializeField]
		private Button rejectBtn;
		[SerializeField]
		private Text text;

		public string Text { set { text.text = value; } }

		private void Awake()
		{
			acceptBtn.gameObject.SetActive(false);
			rejectBtn.gameObject.SetActive(false);
		}
	}
}
