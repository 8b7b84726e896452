namespace Zenlevel.HOG.UI
{
	/// <summary>
	/// Dialog base. Priority, popup and foreground settings come from the prefab's properties;
	/// properties passed on show take them over unless they set SuppressPrefabProperties.
	/// </summary>
	public class ADialogScreenController<T> : AUIScreenController<T>, IDialogScreenController
		where T : IDialogProperties
	{
		public bool HideOnForegroundLost
		{
			get
			{
				return this.properties.HideOnForegroundLost;
			}
		}

		public bool IsPopup
		{
			get
			{
				return this.properties.IsPopup;
			}
		}

		public DialogPriority DialogPriority
		{
			get
			{
				return this.properties.DialogPriority;
			}
		}

		protected override void SetProperties(T props)
		{
			if (!props.SuppressPrefabProperties && this.properties != null)
			{
				props.HideOnForegroundLost = this.properties.HideOnForegroundLost;
				props.IsPopup = this.properties.IsPopup;
				props.DialogPriority = this.properties.DialogPriority;
			}

			base.SetProperties(props);
		}
	}
}
