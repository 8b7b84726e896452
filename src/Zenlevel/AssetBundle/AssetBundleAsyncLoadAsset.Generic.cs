/*
 * Loads one typed asset from an already downloaded bundle and reports it through a callback
 * object. The constructor calls SetAssetLoadOperation(false) on the download, and Finished calls
 * it with true. Start asks the download for an AssetBundleRequest. IsDone then polls that request
 * and forwards its progress. Finished raises one loaded or failed event. Stop, or a null request,
 * makes IsDone return true at once, so Finished takes a failure branch. The callback object is
 * released after the outcome event.
 */
using System;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
	/// <summary>
	/// AssetBundle async loader for assets, with progress and callbacks
	/// </summary>
	public class AssetBundleAsyncLoadAsset<T> : AssetBundleAsyncLoadAsset
		where T : UnityEngine.Object
	{
		private AssetBundleAssetCallback<T> looseCallbacks;
		private AssetBundleRequest bundleRequest;

		public AssetBundleAsyncLoadAsset(AssetBundleDownloadReference download, string assetName, AssetBundleAssetCallback<T> callbacksObj)	:
			base(download: download, assetName: assetName)
		{
			this.Asset = null;
			this.looseCallbacks = callbacksObj;
			this.Download.SetAssetLoadOperation(false);
		}

		public T Asset { get; private set; }

		protected override void Start()
		{
			// For a load stopped before it started, bundleRequest stays null. IsDone then returns
			// true at once, and Finished reports the stop error.
			if (this.forcedStop)
				return;

			this.Error = null;
			this.Progress = 0;
			this.looseCallbacks.RaiseProgress(this.AssetName, this.Progress);

			this.bundleRequest = this.Download.GetAssetBundleRequest<T>(this.AssetName);
			if (null == this.bundleRequest)
				return;

			this.bundleRequest.allowSceneActivation = true;
		}

		public override void Stop(string error = null)
		{
			this.Error = error;
			this.forcedStop = true;
			// Clearing the request makes the next IsDone return true. Finished then reports
			// failure with the given error, or with its own message when the error is null.
			this.bundleRequest = null;
		}

		public override bool IsDone()
		{
			if (null == this.bundleRequest)
				return true;

			this.Progress = this.bundleRequest.progress;
			this.looseCallbacks.RaiseProgress(this.AssetName, this.Progress);

			return this.bundleRequest.isDone;
		}

		protected override void Finished()
		{
			this.Progress = 1;
			this.looseCallbacks.RaiseProgress(this.AssetName, this.Progress);
			this.Download.SetAssetLoadOperation(true);

			if (null == this.bundleRequest)
			{
				// The ?? keeps an error passed to Stop in preference to the generic message.
				this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadAsset] Asset Load '{0}' failed for Bundle '{1}' due to bundleRequest being NULL",
					AssetName,
					Download.Manifest.FullName
				);
				this.looseCallbacks.RaiseFailed(this.AssetName, this.Error);
			}
			else if (null == this.bundleRequest.asset)
			{
				// Unlike the branch above, this one replaces any earlier error text.
				this.Error = string.Format("[AssetBundleAsyncLoadAsset] Asset Load '{0}' failed for Bundle '{1}' due to ASSET returning NULL from bundle! \nCheck if the type given matches with the prefab type (ie.: you're passing an GameObject when the type should be ScriptableObject).",
					AssetName,
					Download.Manifest.FullName
				);
				this.looseCallbacks.RaiseFailed(this.AssetName, this.Error);
			}
			else
			{
				this.Asset = this.bundleRequest.asset as T;
				this.looseCallbacks.RaiseLoaded(this.AssetName, this.Asset);

				this.bundleRequest = null;
			}

			// Dropping the callbacks ends delivery from this load after its single outcome event.
			this.looseCallbacks = null;
		}
	}
}
