/*
 * Drives one navigation bar button. It holds a destination and raises OnNavigate with that
 * destination when Navigate is called. Toggle switches between a collapsed state, where only the
 * button image shows, and an expanded state, where expandedButton scales out horizontally with
 * DOTween and then fades in the label and icon. The badge is drawn from the Notifications list
 * only inside Refresh, so Refresh must be called after that list changes.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;

	public class NavigationBarItemComponent : MonoBehaviour
	{
		#region Members
		[SerializeField]
		private Button button;
		[SerializeField]
		private Text notificationText;
		[SerializeField]
		private Image notificationIcon;
		[SerializeField]
		private Text label;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private RectTransform expandedButton;

		/// <summary>
		/// Badge colour used when no notification in the list is Unclaimed; the badge then shows
		/// "!" instead of a count.
		/// </summary>
		[SerializeField]
		private Color newNotificationColor = Color.yellow;
		/// <summary>
		/// Badge colour used when at least one notification is Unclaimed; the badge then shows the
		/// total count.
		/// </summary>
		[SerializeField]
		private Color oldNotificationColor = Color.white;
		#endregion

		private NavbarDestination destination;

		/// <summary>
		/// Replaced through the Notifications setter and edited in place by
		/// NavigationPanelController.
		/// </summary>
		private List<Zenlevel.HOG.NotificationSystem.ItemNotification> notifications = new List<Zenlevel.HOG.NotificationSystem.ItemNotification>();

		public delegate void NavigateDelegate(NavbarDestination destination);
		/// <summary>
		/// If this is null, Navigate does nothing.
		/// </summary>
		public NavigateDelegate OnNavigate;

		#region Properties
		public Text Label
		{
			get { return label; }
		}
		public Image Icon
		{
			get { return icon; }
		}
		public Button Button
		{
			get { return button; }
		}
		public NavbarDestination Destination
		{
			get { return destination; }
			set { destination = value; }
		}
		public Text NotificationText
		{
			get { return notificationText; }
		}
		public Image NotificationIcon
		{
			get { return notificationIcon; }
		}
		public RectTransform ExpandedButton
		{
			get { return expandedButton; }
		}
		public void Toggle(bool selected)
		{
			// Collapsing only runs while the expanded part is active in the hierarchy, so
			// deselecting an item that is already collapsed changes nothing.
			if (!selected && expandedButton.gameObject.activeInHierarchy)
			{
				// Finishes any running scale tween with its callbacks, so a half-played expand
				// cannot overwrite this state afterwards.
				expandedButton.DOComplete(true);
				expandedButton.transform.localScale = new Vector3(1, 1, 1);
				label.color = new Color(label.color.r, label.color.g, label.color.b, 0);
				icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
				button.image.enabled = false;
				// This is a zero-duration tween, so the item collapses at once. Its callback hides
				// the expanded part and brings back the plain button image.
				expandedButton.transform.DOScaleX(0f, 0f).OnComplete(
					delegate()
					{
						label.color = new Color(label.color.r, label.color.g, label.color.b, 0);
						icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
						expandedButton.gameObject.SetActive(false);
						button.image.enabled = true;
					});
			}
			else if (selected)
			{
				expandedButton.DOComplete(true);
				expandedButton.gameObject.SetActive(true);
				// Starts at zero width so the 0.25 second scale to 1 grows outward from the pivot
				// set by the panel.
				expandedButton.transform.localScale = new Vector3(0, 1, 1);
				label.color = new Color(label.color.r, label.color.g, label.color.b, 0);
				icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
				button.image.enabled = false;
				// The label and icon stay transparent while it grows and only appear once the
				// tween completes.
				expandedButton.transform.DOScaleX(1f, .25f).OnComplete(
					delegate()
					{
						label.color = new Color(label.color.r, label.color.g, label.color.b, 1);
						icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1);
					});
			}
		}
		#endregion

		#region Logic
		/// <summary>
		/// Navigates to this item's destination.
		/// </summary>
		public void Navigate()
		{
			if (OnNavigate != null)
			{
				OnNavigate(destination);
			}
		}
		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public void Refresh(bool animate = false)
		{
			// An empty list hides the badge and leaves its text and colour as they were.
			NotificationIcon.gameObject.SetActive(notifications.Count > 0);
			if (notifications.Count > 0)
			{
				// Example: three notifications with one Unclaimed show "3" in
				// oldNotificationColor, while three with none Unclaimed show "!" in
				// newNotificationColor.
				if (notifications.FindAll(e => e.NotificationType == Zenlevel.HOG.NotificationSystem.NotificationType.Unclaimed).Count > 0)
				{
					NotificationIcon.color = oldNotificationColor;
					this.NotificationText.text = notifications.Count.ToString();
				}
				else
				{
					//This notification doesn't have a count to display
					this.NotificationText.text = "!";
					NotificationIcon.color = newNotificationColor;
				}
			}
		}
		#endregion

		#region Access
		public List<Zenlevel.HOG.NotificationSystem.ItemNotification> Notifications
		{
			get { return notifications; }
			set { notifications = value; }
		}
		#endregion
	}
}
