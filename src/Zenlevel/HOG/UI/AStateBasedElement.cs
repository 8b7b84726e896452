/*
 * Switches which GameObjects are active by a state key, using a serialized list of entries that
 * each pair a key with its objects. On first use the entries are cached in a dictionary, along
 * with a list of every distinct object. SetState then activates each object listed for the state
 * and deactivates the rest.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Zenlevel.HOG.UI;
using Zenlevel.HOG.Logging;
using Zenlevel.Logging;

namespace Zenlevel.HOG.UI
{
	[Serializable]
	public abstract class AStateBasedElement<TEntry, TKey> : MonoBehaviour where TEntry : AStateBasedConfigEntry<TKey>
	{
		[SerializeField]
		protected List<TEntry> stateConfiguration;

		protected TKey currentState;

		List<GameObject> allElements;

		Dictionary<TKey, List<GameObject>> _elementsByType;

		Dictionary<TKey, List<GameObject>> elementsByType
		{
			get
			{
				if(_elementsByType == null)
				{
					CacheDictionary();
				}

				return _elementsByType;
			}
		}

		private void CacheDictionary()
		{
			_elementsByType = new Dictionary<TKey, List<GameObject>>(stateConfiguration.Count);

			allElements = new List<GameObject>();

			for(int i = 0; i < stateConfiguration.Count; i++)
			{
				// Dictionary.Add throws if two entries share a key.
				_elementsByType.Add(stateConfiguration[i].Key, stateConfiguration[i].Elements);

				for(int j = 0; j < stateConfiguration[i].Elements.Count; j++)
				{
					if (!allElements.Contains(stateConfiguration[i].Elements[j]))
					{
						allElements.Add(stateConfiguration[i].Elements[j]);
					}
				}
			}
		}

		public void SetState(TKey state)
		{
			if (!elementsByType.ContainsKey(state))
			{
				HogLog.LogError(string.Format("State {0} is not configured!", state), LogChannel.UI);
				return;
			}

			// allElements is filled by the elementsByType read above, so that check must stay
			// before this loop.
			for(int i = 0; i < allElements.Count; i++)
			{
				if(allElements[i] != null)
				{
					allElements[i].SetActive(elementsByType[state].Contains(allElements[i]));
				}
			}

			currentState = state;
		}
	}
}
