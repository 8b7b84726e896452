/*
 * Builds the navigation bar from a serialized config list and routes all screen changes. Awake
 * creates one NavigationBarItemComponent per config entry in list order, so navigationButtons[i]
 * matches navbarConfig.Items[i]; ToggleButtons and ConfigureTransition rely on that shared index.
 * Navigation requests come from item callbacks, swipes and NavigateToScreenSignal, and all of them
 * end in Navigate. Navigate sets the slide direction of the in and out transitions, marks the
 * current button and opens the configured dialog. On the first enable the panel picks a start
 * screen, and one frame later it sets loaded and fills in quest notifications, which
 * OnNotification then keeps up to date.
 */
namespace Zenlevel.HOG.UI.Metagame
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using Inventory.Items;
	using Messaging;
	using Config;
	using DownloadManager;
	using Model;

	public class NavigationPanelController : APanelScreenController
	{
		[SerializeField]
		private NavbarConfigList navbarConfig;
		#region Members
		[SerializeField]
		protected RectTransform leftButtonsContainer;
		[SerializeField]
		protected RectTransform centerButtonsContainer;
		[SerializeField]
		protected RectTransform rightButtonsContainer;
		[SerializeField]
		protected NavigationBarItemComponent navigationBarItemComponentPrefab;
		[SerializeField]
		protected DragEventTrigger dragEventTrigger;
		[SerializeField]
		protected BasicScreenTransition inTransition;
		[SerializeField]
		protected BasicScreenTransition outTransition;

		#endregion

		/// <summary>
		/// Written in OnPropertiesSet, so these hold the transitions of whichever instance ran it
		/// last.
		/// </summary>
		public static BasicScreenTransition InTransitionStatic { get; private set;}
		public static BasicScreenTransition OutTransitionStatic { get; private set;}

		#region Screen List

		/// <summary>
		/// The last non-popup destination navigated to; popups never change it.
		/// </summary>
		private NavbarDestination currentScreen;
		#endregion
		
		CanvasGroup canvasGroup;
		protected List<NavigationBarItemComponent> navigationButtons = new List<NavigationBarItemComponent>();
		
		/// <summary>
		/// The position of currentScreen in the config list, or -1 when it is not listed.
		/// </summary>
		private int Index
		{
			get
			{
				return navbarConfig.Items.FindIndex(e => e.Destination == currentScreen);
			}
		}

		/// <summary>
		/// Set one frame after the first enable. Until then OnPropertiesSet does not re-navigate,
		/// and OnEnable chooses a start screen again on each enable.
		/// </summary>
		private bool loaded;

		#region Listener/Delegates/Events callbacks
		/// <summary>
		/// Adds the listeners.
		/// </summary>
		public override void AddListeners()
		{
			base.AddListeners();
			
			Zenlevel.HOG.Messaging.Signals.Get<NavigateToScreenSignal>().AddListener(OnNavigateToScreen);
			Zenlevel.HOG.Messaging.Signals.Get<Zenlevel.HOG.NotificationSystem.NotificationSignal>().AddListener(OnNotification);
		}
		/// <summary>
		/// Removes the listeners.
		/// </summary>
		public override void RemoveListeners()
		{
			base.RemoveListeners();

			Zenlevel.HOG.Messaging.Signals.Get<NavigateToScreenSignal>().RemoveListener(OnNavigateToScreen);
			Zenlevel.HOG.Messaging.Signals.Get<Zenlevel.HOG.NotificationSystem.NotificationSignal>().RemoveListener(OnNotification);
		}
		
		/// <summary>
		/// Unsubscribes the swipe handler that Start added.
		/// </summary>
		protected override void OnDestroy()
		{
			if (dragEventTrigger != null )
			{
				dragEventTrigger.OnSwipeDelegate -= OnSwipe;
			}
			base.OnDestroy();
		}
		
		
		#endregion
		
		#region Start
		
		protected override void Start()
		{
			base.Start();
			
			if (dragEventTrigger != null)
			{
				dragEventTrigger.OnSwipeDelegate += OnSwipe;
			}
		}
		
		#endregion

		protected override void OnPropertiesSet()
		{
			base.OnPropertiesSet();
			InTransitionStatic = inTransition;
			OutTransitionStatic = outTransition;
			// The origins stay None until the next ConfigureTransition sets a direction.
			outTransition.Origin = BasicScreenTransition.Position.None;
			inTransition.Origin = BasicScreenTransition.Position.None;
			if ( loaded )
			{
				// Reopens the current screen, but only once loading has finished.
				Navigate(currentScreen);
			}
		}
		#region Initialization
		protected override void Awake()
		{
			base.Awake();
			Utils.ClearListContent(leftButtonsContainer);
			Utils.ClearListContent(centerButtonsContainer);
			Utils.ClearListContent(rightButtonsContainer);
			this.navigationButtons.Clear();
			
			for (int i=0; i< navbarConfig.Items.Count; ++i)
			{
				NavigationBarItemComponent navBarItem = GameObject.Instantiate(navigationBarItemComponentPrefab) as NavigationBarItemComponent;
				NavbarConfigListEntry child = navbarConfig.Items[i];
				// None and Center both fall through to the default branch and go into the center
				// container.
				switch (child.Position)
				{
				case NavbarConfigListEntry.NaviButtonPosition.Left:
					navBarItem.transform.SetParent(leftButtonsContainer.transform, false);
					// With the pivot on the left edge, the expanded part grows to the right when
					// Toggle scales it; right-hand items grow to the left and center items grow
					// from the middle.
					navBarItem.ExpandedButton.pivot = new Vector2(0, 0.5f);
					break;
				case NavbarConfigListEntry.NaviButtonPosition.Right:
					navBarItem.transform.SetParent(rightButtonsContainer.transform, false);
					navBarItem.ExpandedButton.pivot = new Vector2(1, 0.5f);
					break;
				default:
					navBarItem.transform.SetParent(centerButtonsContainer.transform, false);
					navBarItem.ExpandedButton.pivot = new Vector2(0.5f, 0.5f);
					break;
				}
				
				navBarItem.gameObject.name = string.Format("button_navbar_{0}", child.Destination);
				navBarItem.Destination = child.Destination;
				navBarItem.Button.image.sprite = child.Icon;
				navBarItem.Icon.sprite = child.ExpandedIcon;
				// Example: the destination Quests gives the key "ui.navigation.quests".
				navBarItem.Label.text = Loca.Localization.GetLocaText( "ui.navigation."+child.Destination.ToString().ToLower() );
				// The item's Navigate calls back into this panel's Navigate with the item's
				// destination.
				navBarItem.OnNavigate += Navigate;

				var registry = navBarItem.GetComponent<TutorialSystem.UIRegistryComponent>();
				// Example: Quests registers as "navbar_quests". The GetComponent result is used
				// directly, so the prefab is expected to carry a UIRegistryComponent.
				registry.ElementId = string.Format ("navbar_{0}", child.Destination).ToLower();
				registry.Register();

				// Buttons are added in config order, which keeps each button index equal to its
				// config index.
				this.navigationButtons.Add(navBarItem);
			}
		}
		#endregion
		#region Show/Hide
		protected override void OnEnable()
		{
			base.OnEnable();
			
			if ( !this.loaded )
			{
				Chapter chapter = ChaptersConfig.GetSelectedChapter();
				DownloadBlock chapterBlock = null;
				if ( chapter != null)
				{
					DownloadBlock dlBlock = HOGDownloadManager.GetChapterBlock(chapter.Id);
					chapterBlock = dlBlock;
					// If the selected chapter has a download block that is neither downloaded nor
					// cached, the first configured chapter is selected instead and chapter
					// selection opens. A missing block or no selected chapter leads to the story
					// map.
					if (dlBlock != null && !chapterBlock.IsDownloadedOrCached)
					{
						ChaptersConfig.SetSelectedChapter( ASingleton<ConfigManager>.Instance.NarrativeConfig.ChaptersConfig.Chapters[0].Chapter);
						this.Navigate(NavbarDestination.ChapterSelection);
					}
					else
					{
						this.Navigate(NavbarDestination.Storymap);
					}
					
				}
				else
				{
					this.Navigate(NavbarDestination.Storymap);
				}
				StartCoroutine(this.RefreshNotifications());
			}
		}
		
		IEnumerator RefreshNotifications()
		{
			//HACK
			yield return null;
			this.loaded = true;
			//HACK END
			
			for (int i = 0; i < this.navigationButtons.Count; ++i)
			{
				NavbarDestination destination = this.navigationButtons[i].Destination;
				switch (destination)
				{
				// Only the Quests button gets notifications here; other destinations are skipped.
				case NavbarDestination.Quests:
					this.navigationButtons[i].Notifications = NotificationSystem.NotificationManager.Instance.GetNotifications<Quest>(Inventory.ItemType.Quest);
					this.navigationButtons[i].Refresh(true);
					break;
				}
			}
		}
		
		void OnNotification(List<Zenlevel.HOG.NotificationSystem.ItemNotification> notifications)
		{
			for (int i = 0; i < notifications.Count; ++i)
			{
				Item item;

				// Each quest notification replaces any earlier one with the same id; cleared (None)
				// ones are just removed.
				if (ModelManager.Instance.ItemDatabase.TryGetItemById(notifications [i].Id, out item) && item.Type == Inventory.ItemType.Quest)
				{
					NavigationBarItemComponent navbarItem = this.navigationButtons.Find(e => e.Destination == NavbarDestination.Quests);
					navbarItem.Notifications.RemoveAll(e => e.Id == notifications[i].Id);
					if (notifications [i].NotificationType != Zenlevel.HOG.NotificationSystem.NotificationType.None)
					{
						navbarItem.Notifications.Add(notifications[i]);
					}
					// The item is refreshed even when nothing was added, so a removal clears or
					// updates the badge.
					navbarItem.Refresh(true);
				}
			}
		}
		#endregion
		#region Behavior
		public void ToggleButtons()
		{
			int index = this.Index;
			for (int i = 0; i < this.navigationButtons.Count; ++i)
			{
				// The current screen's button is disabled and expanded, and all others are enabled
				// and collapsed. When Index is -1, every button collapses.
				if (index == i)
				{
					this.navigationButtons[i].Button.interactable = false;
					this.navigationButtons[i].Toggle(true);
				}
				else
				{
					this.navigationButtons[i].Button.interactable = true;
					this.navigationButtons[i].Toggle(false);
				}
			}
		}
		
		
		private void ConfigureTransition(int i)
		{
			int index = this.Index;
			// Wrapping from the last item to the first counts as moving forward. Example: with 4
			// buttons, current 3 and target 0, the old screen leaves to the Left and the new one
			// enters from the Right.
			if (i == 0 && index == this.navigationButtons.Count - 1)
			{
				outTransition.Origin = BasicScreenTransition.Position.Left;
				inTransition.Origin = BasicScreenTransition.Position.Right;
			}
			else if (i == this.navigationButtons.Count - 1 && index == 0)
			{
				outTransition.Origin = BasicScreenTransition.Position.Right;
				inTransition.Origin = BasicScreenTransition.Position.Left;
			}
			else if (i > index)
			{
				outTransition.Origin = BasicScreenTransition.Position.Left;
				inTransition.Origin = BasicScreenTransition.Position.Right;
			}
			else if (i < index)
			{
				outTransition.Origin = BasicScreenTransition.Position.Right;
				inTransition.Origin = BasicScreenTransition.Position.Left;
			}
		}
		
		private void OnSwipe(DragEventTrigger.DragEvent data)
		{
			int index = this.Index;
			switch (data.direction)
			{
			// Down steps to the previous destination and Up to the next, with no wrap-around at
			// either end. The index is cast straight to NavbarDestination, so stepping follows the
			// enum's numeric values.
			case DragEventTrigger.DragEvent.Direction.Down:
				index--;
				if (index >= 0)
				{
					this.Navigate((NavbarDestination)index);
				}
				break;
			case DragEventTrigger.DragEvent.Direction.Up:
				index++;
				if (index < this.navigationButtons.Count)
				{
					this.Navigate((NavbarDestination)index);
				}
				break;
			default:
				break;
			}
		}
		
		void Navigate(NavbarDestination destination)
		{
			NavbarConfigListEntry navItem = this.navbarConfig.Items.Find(e => e.Destination == destination);
			// Popup entries open their dialog but leave currentScreen, the button states and the
			// transitions unchanged.
			if (!navItem.IsPopup) 
			{
				// This must run before currentScreen changes, because ConfigureTransition compares
				// the target with the Index of the screen being left.
				ConfigureTransition( navbarConfig.Items.FindIndex(e => e.Destination == destination) );
				this.currentScreen = destination;
				this.ToggleButtons();
			}
			
			// Opens the screen of the first entry that has this destination.
			for (int i = 0; i < navbarConfig.Count; ++i) 
			{
				if (navbarConfig[i].Destination == destination) 
				{
					UIManager.Instance.OpenDialog(navbarConfig[i].Screen);
					break;
				}
			}
		}
		
		void OnNavigateToScreen( NavbarDestination destination )
		{
			Navigate( destination );
		}
	
		#region Transitioning IN/OUT
		void OnTogglePanel( bool isVisible )
		{ 
			// The CanvasGroup is looked up until one is found; while none exists, the call does
			// nothing.
			if ( this.canvasGroup == null )
			{
				this.canvasGroup = GetComponent<CanvasGroup>();
			}
			
			if ( this.canvasGroup != null )
			{
				if (isVisible)
				{
					this.canvasGroup.alpha = 1;
					this.canvasGroup.interactable = true; 
					this.canvasGroup.blocksRaycasts = true;
				}
				else
				{
					this.canvasGroup.alpha = 0;
					this.canvasGroup.interactable = false;
					this.canvasGroup.blocksRaycasts = false;
				}
			}
		}
		#endregion
		#endregion
	}
	
	[System.Serializable]
	public class NavbarConfigListEntry : AReorderableListEntry
	{
		public enum NaviButtonPosition
		{
			None,
			Left,
			Center,
			Right
		}
		[SerializeField]
		private NavbarDestination destination;
		[SerializeField]
		[ObjectName(typeof(GameObject))]
		private string screen;

		[SerializeField]
		private Sprite icon;
		[SerializeField]
		private Sprite expandedIcon;
		[SerializeField]
		private NaviButtonPosition position;
		/// <summary>
		/// Popup entries open their screen without becoming currentScreen.
		/// </summary>
		[SerializeField]
		public bool isPopup;
		public string Screen 
		{
			get { return this.screen; }
		}
		public NavbarDestination Destination
		{
			get { return this.destination; }
		}
		public Sprite Icon
		{
			get { return this.icon; }
		}
		public bool IsPopup
		{
			get { return this.isPopup; }
		}
		public NaviButtonPosition Position
		{
			get { return this.position; }
		}
		public Sprite ExpandedIcon
		{
			get { return this.expandedIcon; }
		}
	}

	[System.Serializable]
	public class NavbarConfigList : ReorderableList<NavbarConfigListEntry>
	{

	}

	/// <summary>
	/// While NavigationPanelController's listeners are added, dispatching a destination makes it
	/// navigate there.
	/// </summary>
	public class NavigateToScreenSignal : ASignal<NavbarDestination>
	{

	}
}
