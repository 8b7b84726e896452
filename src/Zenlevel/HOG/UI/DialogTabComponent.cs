/*
 * Data on a tab's content: a localization id for its button label and a locked flag that the tab
 * controls read.
 */
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	public class DialogTabComponent : MonoBehaviour
	{
		[SerializeField]
		private string tabNameLocaId;

		[SerializeField]
		private bool locked;

		public string TabNameLocaId
		{
			get{return tabNameLocaId;}
		}

		public bool Locked
		{
			get
			{
				return locked;
			}
			set
			{
				locked = value;
			}
		}
	}
}
