namespace Zenlevel.HOG.UI
{
	using System;
	using Zenlevel.HOG.Logging;
	using Zenlevel.Logging;
	using UnityEngine;

	/// <summary>
	/// Base of every screen. It holds the properties the screen is shown with (at first those
	/// saved on its prefab), keeps its signal listeners for its whole lifetime and plays its in and
	/// out transitions, reporting their end to its layer.
	/// </summary>
	public abstract class AUIScreenController<T> : MonoBehaviour, IUIScreenController where T : IScreenProperties
	{
		#region Members

		[SerializeField]
		protected T properties;

		[SerializeField]
		private ATransitionComponent animIn;

		[SerializeField]
		private ATransitionComponent animOut;

		#endregion

		#region Properties

		public string ScreenId { get; set; }

		/// <summary>
		/// True from Show until Hide, while the in transition still plays too.
		/// </summary>
		public bool IsVisible { get; private set; }

		public Action<IUIScreenController> InTransitionFinished { get; set; }

		public Action<IUIScreenController> OutTransitionFinished { get; set; }

		public Action<IUIScreenController> CloseRequest { get; set; }

		protected T Properties
		{
			get
			{
				return this.properties;
			}
		}

		#endregion

		#region Lifecycle

		protected virtual void Awake()
		{
			this.AddListeners();
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
			this.RemoveListeners();
		}

		public virtual void AddListeners()
		{
		}

		public virtual void RemoveListeners()
		{
		}

		#endregion

		#region Show/Hide

		/// <summary>
		/// Without properties the screen keeps those it has. A screen already visible only takes
		/// the new properties and reports its in transition finished at once.
		/// </summary>
		public void Show(IScreenProperties props = null)
		{
			if (props is T)
			{
				this.SetProperties((T)props);
			}
			else if (props != null)
			{
				HogLog.LogError(string.Format("[{0}] Properties of type {1} do not fit this screen!", this.ScreenId, props.GetType()), LogChannel.UI);
			}

			bool wasVisible = this.IsVisible;
			this.IsVisible = true;
			if (!wasVisible)
			{
				this.transform.SetAsLastSibling();
				this.gameObject.SetActive(true);
			}
			this.OnPropertiesSet();

			if (wasVisible || this.animIn == null)
			{
				this.OnInTransitionFinished();
			}
			else
			{
				this.animIn.Animate(this.transform, this.OnInTransitionFinished);
			}
		}

		public void Hide(bool animate = true)
		{
			this.IsVisible = false;
			if (animate && this.animOut != null && this.gameObject.activeInHierarchy)
			{
				this.animOut.Animate(this.transform, this.OnOutTransitionFinished);
			}
			else
			{
				this.OnOutTransitionFinished();
			}
		}

		/// <summary>
		/// Asks the layer to hide this screen.
		/// </summary>
		public virtual void Close()
		{
			if (this.CloseRequest != null)
			{
				this.CloseRequest(this);
			}
		}

		protected virtual void SetProperties(T props)
		{
			this.properties = props;
		}

		protected virtual void OnPropertiesSet()
		{
		}

		private void OnInTransitionFinished()
		{
			if (this.InTransitionFinished != null)
			{
				this.InTransitionFinished(this);
			}
		}

		/// <summary>
		/// A screen shown again while fading out stays active.
		/// </summary>
		private void OnOutTransitionFinished()
		{
			if (!this.IsVisible)
			{
				this.gameObject.SetActive(false);
			}

			if (this.OutTransitionFinished != null)
			{
				this.OutTransitionFinished(this);
			}
		}

		#endregion
	}
}
