/*
 * Serializable panel show properties that carry only a panel priority, kept in a serialized field
 * and exposed for reading and writing.
 */
namespace Zenlevel.HOG.UI
{
	using System;
	using UnityEngine;

	[Serializable]
	public class PanelProperties : IPanelProperties, IScreenProperties
	{
		[SerializeField]
		private PanelPriority priority;

		public PanelPriority Priority
		{
			get
			{
				return this.priority;
			}
			set
			{
				this.priority = value;
			}
		}
	}
}
