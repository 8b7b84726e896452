/*
 * The singleton entry point for the UI. On Awake it finds and initializes the panel and dialog
 * layers among its children, instantiates the screen blocker and subscribes to scene load signals.
 * Its public calls route screen ids to the dialog layer or the panel layer, checking the dialog
 * layer first. It also swaps the material of images and texts under a given transform to a masker
 * material, and keeps the UI camera's post-render pass on while any such element is tracked. Scene
 * load signals switch that post processor and the background particles around the "Metagame"
 * scene.
 */
namespace Zenlevel.HOG.UI
{
    using System;
    using System.Collections.Generic;
    using Zenlevel.HOG.CheatMenu;
    using Zenlevel.HOG.Messaging;
    using Zenlevel.HOG.RestrictionSystem;
    using Zenlevel.HOG.Scenes;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class ScreenRegisteredSignal : Messaging.ASignal
    {

    }

    public class ScreenDestroyedSignal : Messaging.ASignal<string, IUIScreenController>
    {

    }

	public class UIManager : ASingleton<UIManager>
	{
		[SerializeField]
		private ScreenBlocker screenBlockerPrefab;

		[SerializeField]
		private Material uiMaskerMaterial;

        [SerializeField]
        private GameObject bgParticles;

		private PanelUILayer panelLayer;
		private DialogUILayer dialogLayer;
		private Canvas mainCanvas;
		private PostProcessor postProcessor;

        /// <summary>
        /// Elements whose material was replaced by the masker material; CheckShouldHighlight uses
        /// the counts of this set and the text set.
        /// </summary>
        private HashSet<Image> highlightedImageElements = new HashSet<Image>();
		private HashSet<Text> highlightedTextElements = new HashSet<Text>();

		public Canvas MainCanvas
		{
			get
			{
				if (this.mainCanvas == null)
				{
					this.mainCanvas = this.GetComponent<Canvas>();
				}

				return this.mainCanvas;
			}
		}

		public Camera UICamera
		{
			get
			{
				return this.MainCanvas.worldCamera;
			}
		}

		public PostProcessor UIPostProcessor
		{
			get
			{
				if (this.postProcessor == null)
				{
					// Looked up on the UI camera on first use and cached for later calls.
					this.postProcessor = this.UICamera.GetComponent<PostProcessor>();
				}

				return this.postProcessor;
			}
		}

		public IDialogScreenController CurrentDialog
		{
			get
			{
				return this.dialogLayer.CurrentDialog;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			this.Initialize();
		}

		public void StartHighlightingUIElement(RectTransform parent)
		{
			if (parent == null)
			{
				return;
			}

			// GetComponentsInChildren includes the parent itself and, by default, only active
			// children.
			var images = parent.GetComponentsInChildren<Image>();
			var texts = parent.GetComponentsInChildren<Text>();

			for (int i = 0; i < images.Length; i++)
			{
				// GetTag returns the empty default when the tag is missing. So only materials
				// without a UIMasker tag are replaced and tracked, and one already carrying the
				// tag is left as it is.
				if (images[i].material.GetTag("UIMasker", false, string.Empty) == string.Empty)
				{
					images[i].material = this.uiMaskerMaterial;
					highlightedImageElements.Add(images[i]);
				}
			}

			for (int i = 0; i < texts.Length; i++)
			{
				if (texts[i].material.GetTag("UIMasker", false, string.Empty) == string.Empty)
				{
					texts[i].material = this.uiMaskerMaterial;
					highlightedTextElements.Add(texts[i]);
				}
			}

			CheckShouldHighlight();
		}

		public void StopHighlightingUIElement(RectTransform parent)
		{
			if (parent == null)
			{
				return;
			}

			var images = parent.GetComponentsInChildren<Image>();
			var texts = parent.GetComponentsInChildren<Text>();

			for (int i = 0; i < images.Length; i++)
			{
				// Every image under the parent gets its material reset, tracked or not, which
				// makes the Graphic use its default material again.
				images[i].material = null;
				if (highlightedImageElements.Contains(images[i]))
				{
					highlightedImageElements.Remove(images[i]);
				}
			}

			for (int i = 0; i < texts.Length; i++)
			{
				texts[i].material = null;
				if (highlightedTextElements.Contains(texts[i]))
				{
					highlightedTextElements.Remove(texts[i]);
				}
			}

			CheckShouldHighlight();
		}

		private void CheckShouldHighlight()
		{
			// Example: start on a transform with two images, then stop on the same transform; both
			// sets end empty and the post-render pass is switched off.
			this.UIPostProcessor.DoPostRender = highlightedImageElements.Count > 0 || highlightedTextElements.Count > 0;
		}

		private void Initialize()
		{
            if (this.panelLayer == null)
			{
                // The true argument includes inactive children, so the layers are found even when
                // they are disabled.
                this.panelLayer = this.gameObject.GetComponentInChildren<PanelUILayer>(true);
                if (this.panelLayer == null)
				{
                    Zenlevel.Logging.HogLog.LogError("[UIManager] Main UI prefab lacks Panel Layer!", Logging.LogChannel.UI);
				}
                else
				{
                    this.panelLayer.Initialize();
				}
			}

			if (this.dialogLayer == null)
			{
				this.dialogLayer = this.gameObject.GetComponentInChildren<DialogUILayer>(true);
				if (this.dialogLayer == null)
				{
					Zenlevel.Logging.HogLog.LogError("[UIManager] Main UI viewPrefab lacks Dialog Layer!", Logging.LogChannel.UI);
				}
				else
				{
					this.dialogLayer.Initialize();
				}
			}

			if (this.screenBlockerPrefab != null)
			{
				ScreenBlocker screenBlocker = Instantiate(screenBlockerPrefab);
				if (screenBlocker.gameObject.activeSelf)
				{
					// Disable screen blocker if it's active, so that the blocker's enable method hasn't the need to handle the unblocker's behavior
					screenBlocker.gameObject.SetActive(false);
				}
				// The false argument keeps the prefab's local position, rotation and scale rather
				// than its world placement.
				screenBlocker.transform.SetParent(this.transform, false);
				// Called directly because an inactive instance does not run Awake. It places the
				// blocker last under the manager and subscribes it to the block signals.
				screenBlocker.Initialize();
			}

			Signals.Get<SceneLoadFinishedSignal>().AddListener(this.OnSceneLoadFinished);
			Signals.Get<SceneLoadStartedSignal>().AddListener(this.OnSceneLoadStarted);
        }

        private void OnDestroy()
        {
            Signals.Get<SceneLoadFinishedSignal>().RemoveListener(this.OnSceneLoadFinished);
            Signals.Get<SceneLoadStartedSignal>().RemoveListener(this.OnSceneLoadStarted);
        }

		private void OnSceneLoadFinished(string sceneName)
		{
			// Entering Metagame enables the camera's post processor, clears the global shader
			// keywords and then enables only BLUR.
			if (sceneName == "Metagame")
			{
				this.UICamera.GetComponent<PostProcessor>().enabled = true;
				GraphicsConfig.ClearGlobalShaderKeywords();
				GraphicsUtil.SetGlobalShaderKeywordState(true, "BLUR");
			}
		}

		private void OnSceneLoadStarted(string sceneName)
		{
			// Any other scene disables post processing. The background particles are switched off
			// only while ProgressStoryBeat is not restricted, and are otherwise left as they are.
			if (sceneName != "Metagame")
			{
				this.UICamera.GetComponent<PostProcessor>().enabled = false;
				if (!RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.ProgressStoryBeat))
				{
					this.bgParticles.SetActive(false);
				}
			}
			else
			{
				this.bgParticles.SetActive(true);
			}
		}

		/// <summary>
		/// Show the screen referenced by string id, determines if it needs to be opened as panel or dialog
		/// </summary>
		/// <param name="id">Screen ID of the screen which need to be shown</param>
		public void ShowScreen(string id)
		{
			Type type;
			if(this.IsScreenRegistered(id, out type))
			{
				// IsScreenRegistered checks dialogs first, so an id registered in both layers
				// opens as a dialog.
				if(type == typeof(IDialogScreenController))
				{
					this.OpenDialog(id);
				}
				else if(type == typeof(IPanelScreenController))
				{
					this.ShowPanel(id);
				}
			}
			else
			{
				Zenlevel.Logging.HogLog.LogError(string.Format("Tried to open Screen id {0} but it's not registered as Dialog or Panel!", id), Logging.LogChannel.UI);
			}
		}

		/// <summary>
		/// Shows the panel with associated ID without any view properties.
		/// </summary>
		public void ShowPanel(string id)
		{
			this.panelLayer.ShowScreenById(id);
		}

		/// <summary>
		/// Show the panel with associated ID with IPanelProperties (i.e priority)
		/// </summary>
		/// <param name="id">Panel ID.</param>
		/// <param name="properties">Properties to customize the opening phase</param>
		/// <typeparam name="T">Class that extend IPrefabProperties</typeparam>
		public void ShowPanel<T>(string id, T properties) where T : IPanelProperties
		{
			this.panelLayer.ShowScreenById(id, properties);
		}

		public void HidePanel(string id)
		{
			this.panelLayer.HideScreenById(id);
		}

		public void OpenDialog(string id)
		{
			this.dialogLayer.ShowScreenById(id);
		}

		public void CloseDialog(string id)
		{
			this.dialogLayer.HideScreenById(id);
		}

		public void OpenDialog<T>(string id, T properties) where T : IDialogProperties
		{
			this.dialogLayer.ShowScreenById(id, properties);
		}

		public void RegisterScreen(string screenId, IUIScreenController controller, Transform screenTransform)
		{
			// The dialog check comes first, so a controller implementing both interfaces registers
			// only as a dialog. A controller that is neither is ignored, and a null transform
			// skips reparenting.
			IDialogScreenController dialogController = controller as IDialogScreenController;
			if (dialogController != null)
			{
				this.dialogLayer.RegisterScreen(screenId, dialogController);
				if (screenTransform != null)
				{
					dialogLayer.ReparentScreen(controller, screenTransform);
				}
				return;
			}
			
			IPanelScreenController panelController = controller as IPanelScreenController;
			if (panelController != null)
			{
				this.panelLayer.RegisterScreen(screenId, panelController);
				if (screenTransform != null)
				{
					this.panelLayer.ReparentScreen(controller, screenTransform);
				}
				return;
			}
		}

		/// <summary>
		/// Unlike RegisterScreen, these register calls never reparent the screen.
		/// </summary>
		public void RegisterPanel<S>(string screenId, S controller) where S : IPanelScreenController
		{
			this.panelLayer.RegisterScreen(screenId, controller);
		}

		public void UnregisterPanel<S>(string screenId, S controller) where S : IPanelScreenController
		{
			this.panelLayer.UnregisterScreen(screenId, controller);
		}

		public void RegisterDialog<S>(string screenId, S controller) where S : IDialogScreenController
		{
			this.dialogLayer.RegisterScreen(screenId, controller);
		}

		public void UnregisterDialog<S>(string screenId, S controller) where S : IDialogScreenController
		{
			this.dialogLayer.UnregisterScreen(screenId, controller);
		}

		public bool IsPanelOpen(string panelId)
		{
			return panelLayer.IsPanelOpen(panelId);
		}

		public void HideAll(bool animate = true)
		{
			// Dialogs are hidden before panels.
			HideAllDialogs(animate);
			HideAllPanels(animate);
		}

		public void HideAllPanels(bool animate = true)
		{
			panelLayer.HideAll(animate);
		}

		public void HideAllDialogs(bool animate = true)
		{
			dialogLayer.HideAll(animate);
		}

		public bool IsScreenRegistered(string screenId)
		{
			if(dialogLayer.IsScreenRegistered(screenId))
			{
				return true;
			}
			else if(panelLayer.IsScreenRegistered(screenId))
			{
				return true;
			}
			return false;
		}

		public bool IsScreenRegistered(string screenId, out Type type)
		{
			if(dialogLayer.IsScreenRegistered(screenId))
			{
				type = typeof(IDialogScreenController);
				return true;
			}
			else if(panelLayer.IsScreenRegistered(screenId))
			{
				type = typeof(IPanelScreenController);
				return true;
			}
			type = null;
			return false;
		}

        public void HideBG()
        {
            // These modules are structs whose setters write through to the particle system, so the
            // callback below can restore emission and colour through the captured copies.
            var emit = bgParticles.GetComponentInChildren<ParticleSystem>().emission;
            var color = bgParticles.GetComponentInChildren<ParticleSystem>().colorOverLifetime;
            var original = color.color;
            color.color = Color.clear;
            emit.enabled = false;
            var canvasGroup = bgParticles.GetComponent<CanvasGroup>();

            // Fades the group to zero over one second, then deactivates the particles and restores
            // emission, colour and alpha, so the next activation starts visible.
            canvasGroup.DOFade(0, 1f).OnComplete(() =>
            {
                bgParticles.SetActive(false);
                emit.enabled = true;
                color.color = original;
                canvasGroup.alpha = 1f;
            });
        }
    }
}
