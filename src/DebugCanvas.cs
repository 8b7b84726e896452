/*
 * Creates a screen-space overlay canvas as a child of this singleton's object, so debug UI has a
 * shared canvas drawn above other canvases; in non-debug builds the component removes itself
 * before any setup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen space overlay canvas for debug elements, only kept in debug builds.
/// </summary>
public class DebugCanvas : Zenlevel.HOG.ASingleton<DebugCanvas>
{
	public GameObject GameObject { get; private set; }
	public Canvas Canvas { get; private set; }

	protected override void Awake()
	{
		if (!Debug.isDebugBuild)
		{
			// Destroy removes only this component, not its GameObject, and the early return keeps
			// base.Awake and the canvas setup from running.
			Destroy(this);
			return;
		}

		base.Awake();

		this.GameObject = new GameObject();
		GameObject.name = "Debug Canvas";
		this.Canvas = this.GameObject.AddComponent<Canvas>();
		// 999 draws this canvas above overlay canvases with a lower sorting order.
		Canvas.sortingOrder = 999;
		Canvas.renderMode = RenderMode.ScreenSpaceOverlay;

		var scaler = GameObject.AddComponent<CanvasScaler>();
		scaler.referenceResolution = new Vector2(1920, 1080);
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		GameObject.AddComponent<GraphicRaycaster>();
		this.GameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
		this.GameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
		this.GameObject.GetComponent<RectTransform>().SetParent(this.transform);
	}

	public void Show()
	{
		// Only the component's enabled flag changes; SetAsLastSibling also moves this object to
		// the end of its parent's children.
		this.enabled = true;
		this.transform.SetAsLastSibling();
	}


	public void Hide()
	{
		this.enabled = false;
	}

	void Start () {
	
	}
}
