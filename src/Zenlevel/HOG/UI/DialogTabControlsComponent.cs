/*
 * Builds a tabbed dialog. Awake instantiates each tab prefab plus a control button, sets the
 * button label from the tab's localization id, locks the buttons of locked tabs and wires clicks
 * to OpenTab. Tabs go under the viewport and buttons under the layout group, then openTabIndex is
 * opened. OpenTab shows only the chosen unlocked tab, makes its button and those of locked tabs
 * non-interactable and reports the change through OnChangeDelegate.
 */
using Zenlevel.HOG.UI;
using Zenlevel.Loca;
using Zenlevel.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI
{
	public class DialogTabControlsComponent : MonoBehaviour
	{
		public delegate void OnChange(DialogTabComponent dialogTabComponent);

		[SerializeField]
		private DialogTabComponent[] tabsPrefabs;

		[SerializeField]
		private RectTransform viewport;

		[SerializeField]
		private LayoutGroup controls;

		[SerializeField]
		private DialogTabControlButton ControlButtonPrefab;

		[SerializeField]
		private int openTabIndex;

		public DialogTabControlsComponent.OnChange OnChangeDelegate;

		private List<DialogTabComponent> tabs = new List<DialogTabComponent>();

		private List<DialogTabControlButton> buttons = new List<DialogTabControlButton>();

		/// <summary>
		/// -1 means no tab is open, so any valid OpenTab call goes through.
		/// </summary>
		private int selectedId = -1;

		private void Awake()
		{
			CreateTabs();
		}
		
		public DialogTabComponent[] TabsPrefabs
		{
			get
			{
				return tabsPrefabs;
			}
		}

		public void CreateTabs()
		{
			tabs.Clear();
			buttons.Clear();
			for(int i=0; i<tabsPrefabs.Length; i++)
			{
				DialogTabComponent tab = Instantiate(tabsPrefabs[i]);
				tabs.Add(tab);
				DialogTabControlButton button = Instantiate(ControlButtonPrefab);
				button.Label.text = Localization.GetLocaText(tab.TabNameLocaId);
                if (tab.Locked)
                {
                    button.Lock();
                }
				buttons.Add(button);
				// A per-iteration copy; a lambda capturing i would see its final value,
				// tabsPrefabs.Length, on every button.
				int id = i;
				button.Button.onClick.AddListener(()=>OpenTab(id));
			}

			Utils.ClearListContent(viewport);
			Utils.ClearListContent(controls.transform);
			

			for(int i=0; i<tabs.Count; i++)
			{
				tabs[i].transform.SetParent(viewport, false);
				buttons[i].transform.SetParent(controls.transform, false);
			}

			// OpenTab returns at once when openTabIndex equals selectedId, so selectedId is reset
			// first and a second CreateTabs call on the same index still opens the new tab.
			selectedId = -1;
			OpenTab(openTabIndex);
		}

		public void LockTab(int id)
		{
			if(id>=tabs.Count)
			{
				HogLog.LogWarning(string.Format("Tabs does not countain id {0}", id), -1);
				return;
			}
			
			buttons[id].Lock();
			buttons[id].Button.interactable = false;

			// The Locked flag makes OpenTab keep this tab hidden and its button non-interactable.
			tabs[id].Locked = true;
		}

		public void UnlockTab(int id)
		{
			if(id>=tabs.Count)
			{
				HogLog.LogWarning(string.Format("Tabs does not countain id {0}", id), -1);
				return;
			}
			
			// An unlocked tab that is currently open keeps its button non-interactable, matching
			// OpenTab.
			buttons[id].Button.interactable = selectedId != id;
			buttons[id].Unlock();

			tabs[id].Locked = false;
		}

		public int GetIdOfTab(DialogTabComponent component)
		{
			// Returns -1 for anything other than the instances CreateTabs made, such as a prefab.
			return tabs.IndexOf(component);
		}

		public void OpenTab(int id)
		{
			if (selectedId == id)
			{
				return;
			}

			if(id>=tabs.Count)
			{
				HogLog.LogWarning(string.Format("Tabs does not countain id {0}", id), -1);
				return;
			}

			for(int i=0; i<tabs.Count; i++)
			{
				if(tabs[i].Locked)
				{
					tabs[i].gameObject.SetActive(false);

					buttons[i].Button.interactable = false;
				}
				else if (id == i)
				{
					selectedId = id;
					tabs[i].gameObject.SetActive(true);
				    tabs[i].Locked = false;

                    // Handlers run mid-loop, before the tabs after index i are updated.
                    OnChangeDelegate?.Invoke(tabs[i]);

					buttons[i].Button.interactable = false;
				}
				else if(!tabs[i].Locked)
				{
					tabs[i].gameObject.SetActive(false);

					buttons[i].Button.interactable = true;
				}
			}
		}

		public int SelectedId
		{
			get { return selectedId; }
		}
	}
}
