/*
 * Loads a list of screens one at a time through the ScreenStem on the same object. One frame after
 * Start it takes the first name, skipping it when it is already registered and handing it to the
 * stem otherwise. A finished or aborted load removes that name and moves on. When the list is
 * empty, it opens the dialog, then each non-empty panel, and sets AllScreensLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace Zenlevel.HOG.UI
{
	[RequireComponent(typeof(ScreenStem))]
	public class ScreenStemGroup : MonoBehaviour
	{
        [SerializeField]
        [ObjectName(typeof(GameObject))]
		private List<string>			screenAssetNames;

		[SerializeField]
		private List<string> panelsToOpenAfterLoad;

		[SerializeField]
		private string								dialogToOpenAfterLoad;

		public bool								AllScreensLoaded { get; private set; }

		private ScreenStem						_screenStem;

		private ScreenStem						screenStem
		{
			get
			{
				if(_screenStem == null)
				{
					_screenStem = gameObject.GetComponent<ScreenStem>();
				}

				return _screenStem;
			}
		}

		private void Awake()
		{
			screenStem.DestroyOnLoaded = false;
			screenStem.AssetFinishedProcessing += OnAssetFinishedProcessing;
			screenStem.AssetLoadingAborted += OnAssetAborted;
		}

		private void OnDestroy()
		{
			screenStem.AssetFinishedProcessing -= OnAssetFinishedProcessing;
			screenStem.AssetLoadingAborted -= OnAssetAborted;
		}

		private void Start()
		{
			StartCoroutine(WaitAndLoad());
		}

		private IEnumerator WaitAndLoad()
		{
			yield return null;

			LoadNextStem();
		}

		private void LoadNextStem()
		{
			if(screenAssetNames.Count>0)
			{
				string assetName = screenAssetNames[0];

				if(UIManager.Instance.IsScreenRegistered(assetName))
				{
					// Already registered names are skipped by recursion through ProcessLoad, one
					// call level per name.
					ProcessLoad(assetName);
				}
				else
				{
					screenStem.Initialize(assetName,true,false);
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(dialogToOpenAfterLoad))
				{
					UIManager.Instance.OpenDialog(dialogToOpenAfterLoad);
				}

				for (int i = 0; i < panelsToOpenAfterLoad.Count; i++)
				{
					if (!string.IsNullOrEmpty(panelsToOpenAfterLoad[i]))
					{
						UIManager.Instance.ShowPanel(panelsToOpenAfterLoad[i]);
					}
				}

				AllScreensLoaded = true;
			}
		}

		private void OnAssetFinishedProcessing(GameObject asset)
		{
			ProcessLoad(asset.name);
		}

		private void OnAssetAborted(string assetName)
		{
			ProcessLoad(assetName);
		}

		private void ProcessLoad(string assetName)
		{
			RemoveFromList(screenAssetNames,assetName);
			
			LoadNextStem();
		}

		private void RemoveFromList(List<string> list, string asset)
		{
			int index = 0;
			
			bool found = false;
			for (; index < list.Count; index++)
			{
				// Substring match: this removes the first entry containing the name, e.g. asset
				// "Shop" removes "ShopScreen" if it comes first. If no entry matches, the list is
				// unchanged.
				if(list[index].Contains(asset))
				{
					found = true;
					break;
				}
			}

			if(found)
			{
				list.RemoveAt(index);
			}
		}
	}

}
