namespace Zenlevel.HOG.UI
{
	using UnityEngine;

	/// <summary>
	/// Panel layer. Panels open side by side; each is parented under the transform configured for
	/// its priority, or under the layer itself.
	/// </summary>
	public class PanelUILayer : AUILayerController<IPanelScreenController>
	{
		[SerializeField]
		private PanelPriorityLayerReorderableList priorityLayers;

		public override void ShowScreen(IPanelScreenController screen)
		{
			screen.Show();
		}

		public override void ShowScreen<P>(IPanelScreenController screen, P properties)
		{
			screen.Show(properties);
		}

		public override void HideScreen(IPanelScreenController screen)
		{
			screen.Hide();
		}

		public override void ReparentScreen(IUIScreenController controller, Transform screenTransform)
		{
			IPanelScreenController panel = controller as IPanelScreenController;
			Transform priorityParent;
			if (panel != null && this.priorityLayers.Lookup.TryGetValue(panel.Priority, out priorityParent) && priorityParent != null)
			{
				screenTransform.SetParent(priorityParent, false);
				return;
			}
			base.ReparentScreen(controller, screenTransform);
		}

		public bool IsPanelOpen(string panelId)
		{
			IPanelScreenController panel;
			return this.screenControllers.TryGetValue(panelId, out panel) && panel.IsVisible;
		}
	}
}
