using System.Collections.Generic;
using Zenlevel.AssetBundle;
using Zenlevel.Logging;
using Zenlevel.HOG.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG{
  public static class SpriteProviderUtils{
    /// <summary>
    /// Shortcut so an Image can request its own sprite by name through the shared provider.
    /// </summary>
    public static void LoadSprite(this Image img, string spriteName){
      ASingleton<AsyncSpriteProvider>.Instance.GetSpriteForImage(spriteName, img);
    }
  }
  /// <summary>
  /// This AsyncSpriteProvider will provide Images with the corresponding Sprite from the AssetBundle asynchronously,
  /// when the image is waiting for the sprite an optional placeholder sprite can be displayed to the user.
  /// 
  /// It will also cache the sprites so that the AsyncSpriteProvider does not need to load an AssetBundle
  /// for images that have already been delivered before.
  /// </summary>
  public class AsyncSpriteProvider : ASingleton<AsyncSpriteProvider>
  {
    [SerializeField]
    private bool cacheImages = true;
    public bool CacheImages
    {
      get{ return cacheImages; }
      set { cacheImages = value; }
    }

    /// <summary>
    /// An optional sprite that is displayed in the image while it is waiting for the Sprite to be delivered
    /// </summary>
    [SerializeField]
    private Sprite midDeliverySprite;

    /// <summary>
    /// Created on first access, so the provider works whether or not Awake has run.
    /// </summary>
    private Dictionary<string, Sprite> _cachedImages;
    private Dictionary<string, Sprite> cachedImages
    {
      get
      {
        if (_cachedImages == null)
        {
          _cachedImages = new Dictionary<string, Sprite>();
        }
        return _cachedImages;
      }
    }

    private Dictionary<string, List<Image>> _imagesWaiting;
    private Dictionary<string, List<Image>> imagesWaiting
    {
      get
      {
        if (_imagesWaiting == null)
        {
          _imagesWaiting = new Dictionary<string, List<Image>>();
        }
        return _imagesWaiting;
      }
    }

    /// <summary>
    /// Only drops the cache entry. Images already showing the sprite keep it. UnloadUnusedAssets
    /// frees memory only once nothing else references the sprite, and is skipped when unloadUnused
    /// is false, such as when several entries are removed in a row.
    /// </summary>
    public void RemoveFromCache(string spriteName, bool unloadUnused = true) {
      if (cachedImages.ContainsKey(spriteName)) {
        var sprite = cachedImages[spriteName];
        cachedImages.Remove(spriteName);

        if (unloadUnused) {
          Resources.UnloadUnusedAssets();
        }
      }
    }

    /// <summary>
    /// Gets a Sprite from the cache asynchronously and will assign it to the supplied Image.
    /// </summary>
    /// <param name="spriteName"></param>
    /// <param name="image"></param>
    public void GetSpriteForImage(string spriteName,Image image)
    {
      if (string.IsNullOrEmpty(spriteName))
      {
        return;
      }
      Sprite cachedSprite;
      // The cache is consulted only while caching is enabled. With it off, every request goes
      // through the bundle loader.
      if (CacheImages && cachedImages.TryGetValue(spriteName, out cachedSprite))
      {
        //provide sprite directly when cached already from an earlier operation
        image.sprite = cachedSprite;
        return;
      }

      //add image to pool of others waiting for this sprite:
      List<Image> images;
      // All images asking for the same name share one waiting list, so a single delivery serves
      // every one of them.
      if (!imagesWaiting.TryGetValue(spriteName, out images))
      {
        images = new List<Image>();
        imagesWaiting.Add(spriteName, images);
      }
      images.Add(image);

      // A load is started on every uncached request, even when the same name is already waiting.
      // Each delivery drains whatever list exists at that time.
      AssetBundle.AssetBundleManager.LoadAssetPrefab<Sprite>(spriteName, DeliverAsset, AssetBundle.AssetBundleManager.BundleUnloadMode.UnloadInactive);
      //set the midDelivery-Sprite to be displayed;
      if (midDeliverySprite != null)
      {
        // Set after queuing, so a callback that fires synchronously inside LoadAssetPrefab is
        // overwritten by the placeholder.
        image.sprite = midDeliverySprite;
      }

    }

   /// <summary>
   /// Waiting images are matched by the delivered sprite's name, not the requested name. A request
   /// is only served if the asset's name equals the name it was asked for.
   /// </summary>
   private void DeliverAsset(string name, Sprite sprite)
   {
     List<Image> images;
     if (imagesWaiting.TryGetValue(sprite.name, out images))
     {
       //set sprite to every image waiting for it.
       for (int i = 0; i < images.Count; i++) {
         // An Image destroyed while waiting compares equal to null through Unity's overloaded
         // equality, so it is logged and skipped instead of assigned.
         if (null == images[i]){
           HogLog.LogWarning(
             string.Format("Image (for sprite {0}) has already benn destroyed", sprite.name),
             Logging.LogChannel.AssetBundles
           );
         } else {
           images[i].sprite = sprite;
         }
                             
       }
       // The list is removed after delivery, so a later request for the same name starts a new
       // list and a new load.
       imagesWaiting.Remove(sprite.name);
       //cache Sprite if caching is enabled
       if (cacheImages)
       {
         // Guard against a second delivery for the same name, which would make Add throw.
         if (!cachedImages.ContainsKey(sprite.name)){
           cachedImages.Add(sprite.name, sprite);
         }
       }
     }
   }
  
   /// <summary>
   /// Warms the cache without an Image. Nothing is loaded when the name is already cached.
   /// </summary>
   public void PreCacheSprite(string spriteName)
   {
     if (cachedImages != null)
     {
       if (cachedImages.ContainsKey(spriteName))
       {
         return;
       }

     }
     AssetBundle.AssetBundleManager.LoadAssetPrefab<Sprite>(spriteName, CacheAsset, AssetBundle.AssetBundleManager.BundleUnloadMode.UnloadInactive);
   }

   /// <summary>
   /// Delivery target for pre-caching. When caching is disabled the loaded sprite is discarded, and
   /// images waiting on the same name are not served from here.
   /// </summary>
   private void CacheAsset(string name, Sprite sprite)
   {
     if (cacheImages)
     {
       if (!cachedImages.ContainsKey(sprite.name))
       {
         cachedImages.Add(sprite.name, sprite);
       }
     }
   }
  }
}
