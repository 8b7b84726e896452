/*
 * Loads an asset bundle from a local file with AssetBundle.LoadFromFileAsync, publishing Bundle or
 * Error when the request finishes. Stop does not cancel the file load. It flags the operation so
 * Finished unloads whatever bundle arrives and reports the load as stopped. A restart after Stop
 * unloads the stopped request's bundle before issuing a new one.
 */
using System;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
	public class AssetBundleAsyncLoadBundleLocalOp : AssetBundleAsyncLoadBundleOp
	{
		private AssetBundleCreateRequest request;
		private bool stopped;

		public AssetBundleAsyncLoadBundleLocalOp(string path) : base(path)
		{
		}

		protected override void Start()
		{
			// A load stopped and then started again frees the bundle its stopped request loaded.
			if (this.stopped && this.request != null && this.request.assetBundle != null)
				this.request.assetBundle.Unload(true);
			this.stopped = false;
			this.Error = null;
			this.Progress = 0;

			try
			{
				this.request = UnityEngine.AssetBundle.LoadFromFileAsync(this.path);
				this.request.allowSceneActivation = true;
			}
			catch (Exception e)
			{
				this.Error = string.Format("[AssetBundleAsyncLoadBundleLocalOp] Error for AssetBundle under {0}. Msg:{1}", this.path, e.Message);
				this.request = null;
			}
		}

		public override void Stop(string error = null)
		{
			// The error argument is not stored, so a stopped load reports the "Stopped" message
			// set in Finished.
			this.Error = null;
			this.stopped = true;
		}

		public override bool IsDone()
		{
			if (null == this.request)
				return true;

			this.Progress = this.request.progress;
			return this.request.isDone;
		}

		protected override void Finished()
		{
			// A null request here means LoadFromFileAsync threw in Start, and Error already holds
			// that exception's message.
			if (null == this.request)
			{
				this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadBundleLocalOp] No request found for an AssetBundle under {0}", this.path);
				return;
			}

			if (this.stopped)
			{
				this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadBundleLocalOp] Stopped {0}", this.path);
				UnityEngine.AssetBundle stoppedBundle = this.request.assetBundle;
				// Unload(true) also unloads any objects already loaded from the bundle.
				if (stoppedBundle != null)
					stoppedBundle.Unload(true);
				this.request = null;
				return;
			}

			this.Bundle = this.request.assetBundle;
			if (this.Bundle == null)
				this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadBundleLocalOp] Could not retrieve an AssetBundle under {0}", this.path);
			else
				this.Progress = 1;

			this.request = null;
		}
	}
}
