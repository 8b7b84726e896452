/*
 * Base for bundle load operations. It holds the source path and the resulting Bundle, which stays
 * null until a subclass sets it.
 */
using System;
using UnityEngine;

namespace Zenlevel.AssetBundle
{
    public abstract class AssetBundleAsyncLoadBundleOp : AssetBundleAsyncOp
    {
        protected readonly string path;

		protected AssetBundleAsyncLoadBundleOp(string path)
        {
			this.Error = null;
			this.Progress = 0;
			this.Bundle = null;
			this.path = path;
        }

		public UnityEngine.AssetBundle Bundle { get; protected set; }
    }
}
