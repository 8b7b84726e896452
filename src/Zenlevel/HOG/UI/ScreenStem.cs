/*
 * Loads a screen prefab by asset name and registers an instance with UIManager. Before loading, it
 * aborts if that name is already registered and overwriting is off. After loading, it instantiates
 * the asset and registers the instance's screen controller and transform, or logs and aborts when
 * the asset has no controller. Parent falls back to this object's parent when unset.
 */
using UnityEngine;

namespace Zenlevel.HOG.UI
{
	public class ScreenStem : AAssetStem<GameObject>
	{
		[SerializeField]
		private bool					overwriteExisting;

		private Transform				parent;

		public bool						OverwriteExisting { get { return overwriteExisting; } set { overwriteExisting = value; } }

		public Transform				Parent
		{
			get
			{
				if(parent == null)
				{
					parent = transform.parent;
				}

				return parent;
			}

			set
			{
				parent = value;
			}
		}

		protected override void PreProcess()
		{
			base.PreProcess();

			// A name that is already registered stops the load unless overwriteExisting is set in
			// the inspector or through OverwriteExisting.
			if(UIManager.Instance.IsScreenRegistered(AssetName) && 
				!overwriteExisting)
			{
				Abort();
			}
		}

		protected override void ProcessAsset(GameObject asset)
		{
			IUIScreenController temp = asset.GetComponent<IUIScreenController>();

			if(temp != null)
			{
				CachedAsset = Instantiate(asset) as GameObject;
				// Instantiate appends "(Clone)" to the name, so it is reset to register the screen
				// under the asset name that IsScreenRegistered checks.
				CachedAsset.name = asset.name;

				UIManager.Instance.RegisterScreen(	CachedAsset.name, 
													CachedAsset.GetComponent<IUIScreenController>(), 
													CachedAsset.transform);
				
			}
			else
			{
				Zenlevel.Logging.HogLog.LogError("Loaded asset " + asset.name + " does not contain a ScreenController!", HOG.Logging.LogChannel.UI);
				Abort();
			}
		}
	}
}
