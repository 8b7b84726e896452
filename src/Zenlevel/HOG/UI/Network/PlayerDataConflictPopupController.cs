/*
 * Shows a popup when the local and server copies of the player profile conflict, and lets the
 * player keep one of them. Awake subscribes to the conflict and splash-reveal signals and hides
 * the contents. A conflict fills both date labels, moves the latest marker under the newer side
 * (or hides it for a new game), sets hasConflict and calls the reveal handler at once. The reveal
 * handler shows the contents, plays the transition for a pending conflict, raises the popup to the
 * top and clears the flag. Either choice button hides the contents, and OnDestroy removes both
 * listeners.
 */
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.UI.Loading;
using Zenlevel.Loca;
using net.zenlevel.batman.hog.com.module.inventory;
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.Network;

namespace Zenlevel.HOG.UI.Network
{
    /// <summary>
    /// Dispatched with two longs that OnPlayerProfileConflict reads as the local timestamp first
    /// and the server timestamp second.
    /// </summary>
    public class PlayerProfileConflictSignal : ASignal<long, long>
    {
    }

    public class PlayerDataConflictPopupController : MonoBehaviour
    {
        [SerializeField] private RectTransform contents;
        [SerializeField] private RectTransform latest;
        [SerializeField] private Text serverTimestamp;
        [SerializeField] private ATransitionComponent transition;
        [SerializeField] private Text localTimestamp;

        /// <summary>
        /// Set by a conflict and cleared by the next reveal, so the transition animates once per
        /// conflict.
        /// </summary>
        private bool hasConflict;

        private void Awake()
        {
            Signals.Get<PlayerProfileConflictSignal>().AddListener(OnPlayerProfileConflict);
            Signals.Get<RevealSplashLoadingSignal>().AddListener(OnRevealSplashLoading);
            contents.gameObject.SetActive(false);
        }

        private void OnRevealSplashLoading()
        {
            // The OR keeps an already visible popup open when a later reveal arrives with no new
            // conflict.
            contents.gameObject.SetActive(hasConflict || contents.gameObject.activeSelf);
            if (hasConflict)
            {
                transition.Animate(transform, delegate ()
                {
                });
            }
            // Moving the popup to the last sibling draws it above the other children of its
            // parent.
            transform.SetAsLastSibling();
            hasConflict = false;
        }

        private void OnPlayerProfileConflict(long local, long server)
        {
            localTimestamp.text = local.GetTimeVerboseDate();
            serverTimestamp.text = server.GetTimeVerboseDate();

            // With the intro tutorial unfinished the local save counts as a new game: its date is
            // replaced by a label and no side is marked latest.
            if (!TutorialManager.Instance.IsTutorialFinished(TutorialManager.INTRO_TUTORIAL_ID)) //new game, hide the rocket icon
            {
                latest.gameObject.SetActive(false);
                localTimestamp.text = Localization.GetLocaText("ui.batman.conflict.newgame");
            }
            else if (local > server)
            {
                // Reached only when local is strictly newer, so equal timestamps fall to the else
                // branch and mark the server copy; passing false keeps the marker's local layout
                // under its new parent.
                latest.SetParent(localTimestamp.transform, false);
                latest.gameObject.SetActive(true);
            }
            else
            {
                latest.SetParent(serverTimestamp.transform, false);
                latest.gameObject.SetActive(true);
            }

            hasConflict = true;

            // Calling the reveal handler directly shows the popup at once and also resets
            // hasConflict.
            OnRevealSplashLoading();
        }

        public void RestoreFromServerData()
        {
            // The inventory request is only written to the socket, and the popup hides without
            // waiting for a reply.
            NetworkLayerManager.Instance.SocketWrite(new HogGetInventoryModule());
            contents.gameObject.SetActive(false);
        }

        public void KeepLocalData()
        {
            ModelManager.Instance.Player.ResetPlayerInventoryFromClientData();
            contents.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            Signals.Get<PlayerProfileConflictSignal>().RemoveListener(OnPlayerProfileConflict);
            Signals.Get<RevealSplashLoadingSignal>().RemoveListener(OnRevealSplashLoading);
        }
    }
}
