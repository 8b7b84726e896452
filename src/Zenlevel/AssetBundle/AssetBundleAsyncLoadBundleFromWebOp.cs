/*
 * Downloads an asset bundle over HTTP with UnityWebRequest and a DownloadHandlerAssetBundle built
 * from the same path, hash and crc. Start sends the request. IsDone reports averaged progress
 * until the request completes or errors. Finished turns the result into Bundle or Error and
 * disposes the request. A failure to create or send the request leaves www null, which ends
 * polling on the first IsDone.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Zenlevel.AssetBundle
{
	public class AssetBundleAsyncLoadBundleFromWebOp : AssetBundleAsyncLoadBundleOp
	{
		private UnityWebRequest www;
		private DownloadHandlerAssetBundle handler;
		private AsyncOperation serverComm;
		protected readonly uint crc;
		protected readonly Hash128 hash;

		public AssetBundleAsyncLoadBundleFromWebOp(string path, Hash128 hash, uint crc) : base(path)
		{
			this.hash = hash;
			this.crc = crc;
		}

		protected override void Start()
		{
			this.Error = null;
			this.Progress = 0;

			try
			{
				// The timeout is in seconds. The handler is also kept in its own field so Finished
				// can read the bundle from it.
				this.www = new UnityWebRequest(this.path)
				{
					timeout = 60,
					downloadHandler = this.handler = new DownloadHandlerAssetBundle(this.path, this.hash, this.crc)
				};

				this.serverComm = this.www.Send();
				if (null == this.serverComm)
					throw new Exception("AsyncOperation returned null for " + this.www.url);
			}
			catch (Exception e)
			{
				this.Error = string.Format("[AssetBundleAsyncLoadBundleFromWebOp] [Error] Exception {0} for Bundle under {1}", e.Message, this.path);
				this.www = null;
			}
		}

		public override void Stop(string error = null)
		{
			// Stop(null) clears any earlier error. Abort ends the request in flight.
			this.Error = error;
			if (null != this.www)
				this.www.Abort();
		}

		public override bool IsDone()
		{
			if (null == this.www || null == this.serverComm)
				return true;

			// Averages the send operation's progress with the clamped download progress. For
			// example, 0.8 and 0.4 give 0.6.
			this.Progress = (this.serverComm.progress + Mathf.Clamp01(this.www.downloadProgress)) * 0.5f;
			return this.www.isDone || this.www.isError;
		}

		protected override void Finished()
		{
			this.serverComm = null;

			if (null == this.www)
			{
				this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadBundleFromWebOp] [Error] No UnityWebRequest was provided for Bundle under {0}", this.path);
				return;
			}

			if (this.www.isError)
			{
				this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadBundleFromWebOp] [Error] UnityWebRequest Error ({0}): {1}.\n For Bundle under {2}",
					this.www.responseCode,
					this.www.error,
					this.path
				);
			}
			else
			{
				this.Progress = 1;
				this.Bundle = this.handler.assetBundle;
				if (this.Bundle == null)
					this.Error = this.Error ?? string.Format("[AssetBundleAsyncLoadBundleFromWebOp] [Error] No AssetBundle for for Bundle under {0}", this.path);
			}

			// The request is disposed on both the error and the success paths. Nulling it makes
			// later IsDone calls return true.
			this.www.Dispose();
			this.www = null;
		}
	}
}
