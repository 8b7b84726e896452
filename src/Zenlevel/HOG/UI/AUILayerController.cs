/*
 * Keeps a layer's screens in a dictionary by id, which Initialize creates, so Initialize must run
 * before any registration or lookup. Registering gives the screen its id and hides it at once
 * without animation. Subclasses decide how a screen is shown and hidden; the by-id methods only
 * look the screen up and hand it on. An unknown id logs an error on the UI channel and the call
 * does nothing, rather than throwing.
 */
namespace Zenlevel.HOG.UI
{
	using System.Collections.Generic;
	using Zenlevel.HOG.Logging;
	using Zenlevel.Logging;
	using UnityEngine;

	/// <summary>
	/// A layer of the UI canvas holding the screens of one kind by id. Registered screens start
	/// hidden; registering an id again replaces its screen.
	/// </summary>
	public abstract class AUILayerController<T> : MonoBehaviour where T : IUIScreenController
	{
		protected Dictionary<string, T> screenControllers;

		public virtual void Initialize()
		{
			this.screenControllers = new Dictionary<string, T>();
		}

		public abstract void ShowScreen(T screen);

		public abstract void ShowScreen<P>(T screen, P properties) where P : IScreenProperties;

		public abstract void HideScreen(T screen);

		public virtual void ReparentScreen(IUIScreenController controller, Transform screenTransform)
		{
			screenTransform.SetParent(this.transform, false);
		}

		#region Registration

		public void RegisterScreen(string screenId, T controller)
		{
			T registered;
			// Removing the old entry first keeps the Add in ProcessNewScreen from throwing on a
			// duplicate key. The old screen is only dropped from the dictionary, not hidden or
			// destroyed.
			if (this.screenControllers.TryGetValue(screenId, out registered))
			{
				this.ProcessScreenUnregister(screenId, registered);
			}
			this.ProcessNewScreen(screenId, controller);
		}

		public void UnregisterScreen(string screenId, T controller)
		{
			if (this.screenControllers.ContainsKey(screenId))
			{
				// The base removal goes by id alone, so passing a different controller for a
				// registered id still removes that id's screen.
				this.ProcessScreenUnregister(screenId, controller);
			}
		}

		public bool IsScreenRegistered(string screenId)
		{
			return this.screenControllers.ContainsKey(screenId);
		}

		protected virtual void ProcessNewScreen(string screenId, T controller)
		{
			controller.ScreenId = screenId;
			this.screenControllers.Add(screenId, controller);
			// Hide(false) asks for no out transition, so a newly registered screen does not play
			// one.
			controller.Hide(false);
		}

		protected virtual void ProcessScreenUnregister(string screenId, T controller)
		{
			this.screenControllers.Remove(screenId);
		}

		#endregion

		#region Show/Hide by id

		public void ShowScreenById(string screenId)
		{
			T controller;
			if (this.TryGetScreen(screenId, out controller))
			{
				this.ShowScreen(controller);
			}
		}

		public void ShowScreenById<P>(string screenId, P properties) where P : IScreenProperties
		{
			T controller;
			if (this.TryGetScreen(screenId, out controller))
			{
				this.ShowScreen(controller, properties);
			}
		}

		public void HideScreenById(string screenId)
		{
			T controller;
			if (this.TryGetScreen(screenId, out controller))
			{
				this.HideScreen(controller);
			}
		}

		/// <summary>
		/// Hides every visible screen of the layer.
		/// </summary>
		public virtual void HideAll(bool animate = true)
		{
			// Loops over a copy of the values, so hide callbacks that register or unregister
			// screens cannot break the iteration.
			foreach (T controller in new List<T>(this.screenControllers.Values))
			{
				if (controller.IsVisible)
				{
					controller.Hide(animate);
				}
			}
		}

		private bool TryGetScreen(string screenId, out T controller)
		{
			if (this.screenControllers.TryGetValue(screenId, out controller))
			{
				return true;
			}
			// Callers see false and skip the show or hide, so a mistyped id shows up in the log,
			// not as an exception.
			HogLog.LogError(string.Format("[{0}] Screen {1} is not registered!", this.GetType().Name, screenId), LogChannel.UI);
			return false;
		}

		#endregion
	}
}
