/*
 * Loads a named asset of type T from asset bundles, hands it to a subclass, then reports and
 * removes itself. A load starts from Start when RequestOnStart is set, or from Initialize.
 * RequestAsset runs the PreProcess hook first, where a subclass may call Abort, then either loads
 * through AssetBundleManager or goes straight to Cleanup. Cleanup raises the finished event only
 * if ProcessAsset stored CachedAsset, raises the aborted event when aborted, and with
 * DestroyOnLoaded destroys the component or its GameObject.
 */
using System;
using UnityEngine;
using Zenlevel.AssetBundle;

namespace Zenlevel.HOG
{
    public abstract class AAssetStem<T> : MonoBehaviour where T : UnityEngine.Object
    {
		[SerializeField]
		private string assetName;

        [SerializeField]
		private bool requestOnStart;

		[SerializeField]
		private bool destroyOnLoaded = true;
        
		/// <summary>
		/// Both events start with an empty delegate, so raising them with no subscribers does not
		/// throw.
		/// </summary>
		public event Action<T> AssetFinishedProcessing = delegate {};
		public event Action<string> AssetLoadingAborted = delegate {};

        public bool RequestOnStart
        {
            get
            {
                return this.requestOnStart;
            }
            set
            {
                this.requestOnStart = value;
            }
        }

		public bool DestroyOnLoaded
		{
			get
			{
				return this.destroyOnLoaded;
			}
			set
			{
				this.destroyOnLoaded = value;
			}
		}

		public string AssetName
        {
			get
            {
				return this.assetName;
			}

			set
            {
				this.assetName = value;
			}
		}
        
		public T CachedAsset
        {
			get;
			protected set;
		}
        
		public bool IsLoadingAborted
        {
			get;
			private set;
		}

        public bool LoadingFinished
        {
            get;
            protected set;
        }

		protected virtual void PreProcess()
        {
		}

		protected abstract void ProcessAsset(T asset);

		protected virtual void Start()
        {
			if (this.requestOnStart)
            {
				this.RequestAsset();
			}
		}

		public virtual void Initialize(string assetName, bool loadImmediately = true, bool destroyOnLoaded = true)
        {
		    this.assetName = assetName;
		    this.destroyOnLoaded = destroyOnLoaded;

			// Cleared so that a load which leaves CachedAsset unset does not report an asset from
			// an earlier load.
			this.CachedAsset = null;

            if (loadImmediately)
            {
				this.RequestAsset();
			}
		}
        
		public void RequestAsset()
        {
			this.PreProcess();

			if (!this.IsLoadingAborted)
            {
				this.LoadAssetFromAB();
			}
            else
            {
				this.Cleanup();
			}
		}

		public void Abort()
        {
			// Nothing in this class clears the flag, so every later RequestAsset goes straight to
			// Cleanup.
			this.IsLoadingAborted = true;
		}
        
		private void LoadAssetFromAB()
        {
            AssetBundleManager.LoadAssetPrefab<T>(this.assetName, delegate (string name, T prefab) {
                this.ProcessAsset(prefab);
                this.Cleanup();
            }, AssetBundleManager.BundleUnloadMode.UnloadInactive);
        }

		private void Cleanup()
        {
			this.LoadingFinished = true;

			if (this.CachedAsset != null)
            {
				this.AssetFinishedProcessing(this.CachedAsset);
			}

            if (this.IsLoadingAborted)
            {
                this.AssetLoadingAborted(this.AssetName);
            }

            if (this.destroyOnLoaded)
            {
                // With no children only this component is removed; with children the whole
                // GameObject is destroyed, children included.
                if (this.transform.childCount == 0)
                {
                    Destroy(this);
                }
                else
                {
                    Destroy(this.gameObject);   
                }
            }
        }
	}
}
