/*
 * Loading overlay shown between scenes. SetLocation fills in the location's background art and
 * localized name and enters InGameLoading. Flush plays a sound and fades the overlay out. When the
 * fade ends, the overlay hides and resets, frees the background sprite from the cache and
 * announces that the player started the game.
 */
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.Logging;
using Zenlevel.Loca;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlevel.HOG.UI.Loading
{
    public class SceneLoadingContents : ALoadingContentsComponent
    {
        [SerializeField]
        private Image loadingBG;

        [SerializeField]
        private Text sceneName;

        private Location currentLocation;

        public override void SetLoadingState(LoadingScreenState state)
        {
            SetState(state);
        }

        public override void Flush()
        {

            ASingleton<HOGAudioManager>.Instance.PlayEvent("event:/ui/ui_ingame_loading_taptostart");
            // SetUpdate(true) makes the fade run on unscaled time, so it still finishes when the
            // game is paused.
            group.DOFade(0, 0.5f).SetUpdate(true).OnComplete(FlushFinished);
        }

        private void FlushFinished()
        {
            gameObject.SetActive(false);
            SetLoadingState(LoadingScreenState.None);
            // The sprite's name is read before the reference is cleared, because that name is the
            // cache key.
            var spriteKey = loadingBG.sprite != null ? loadingBG.sprite.name : null;
            loadingBG.sprite = null;
            if (spriteKey != null)
                ASingleton<AsyncSpriteProvider>.Instance.RemoveFromCache(spriteKey, true);
            // Alpha is put back to 1 so the next SetLocation starts fully visible.
            group.alpha = 1;
            Signals.Get<PlayerStartedGameSignal>().Dispatch();
        }

        public void SetLocation(int locationId)
        {
            if (ASingleton<ModelManager>.Instance.ItemDatabase.TryGetItemById(locationId, out currentLocation))
            {
                SpriteProviderUtils.LoadSprite(loadingBG, Utils.GetSpriteName(currentLocation, "bg"));
                sceneName.text = Localization.GetLocaText(currentLocation.GetLocaKey());
            }
            else
            {
                // A missing location is only logged. The state change below still runs, so the
                // overlay opens with whatever art and name it had before.
                HogLog.LogError(string.Format("Couldnt find Location for id {0}", locationId), LogChannel.Gameplay);
            }

            SetLoadingState(LoadingScreenState.InGameLoading);
            group.alpha = 1;
        }
    }
}
