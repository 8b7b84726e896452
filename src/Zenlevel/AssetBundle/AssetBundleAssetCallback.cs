/*
 * Holds three events for one asset load (loaded, failed and progress), each keyed by asset name.
 * Each Raise method does nothing when no handler is subscribed to its event.
 */
using System;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
	public class AssetBundleAssetCallback<T> : IAssetBundleLoadAssetCallback<T>
		where T : UnityEngine.Object
	{
		public event Action<string, T> OnLoaded;
		public event Action<string, string> OnFailed;
		public event Action<string, float> OnProgress;

		public void RaiseLoaded(string name, T asset)
		{
            if (null != OnLoaded)
                OnLoaded(name, asset);
		}

		public void RaiseProgress(string name, float p)
		{
            if (null != OnProgress)
                OnProgress(name, p);
		}

		public void RaiseFailed(string name, string error)
		{
			// With no failure handler subscribed, the method returns before logging, so the
			// warning appears only when someone listens.
			if (null == OnFailed)
				return;
            
            Debug.LogWarning(error);
            OnFailed(name, error);
        }
	}
}
