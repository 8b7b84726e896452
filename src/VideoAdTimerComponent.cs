/*
 * Drives the label on an overlay that covers a video-ad offer, showing either the time until more
 * ads are available or a cap-reached message. Setup resolves which timer to follow and, when
 * capped, sets the message once. OnEnable subscribes to that timer's tick and OnDisable
 * unsubscribes, and each tick recomputes the remaining time from the timer item's duration. The
 * timer is looked up from the id Setup stores the first time OnEnable finds none cached, and is
 * reused after that.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Timer;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Ads;
using System;
using Zenlevel.HOG.Profile;
using Zenlevel.Logging;

public class VideoAdTimerComponent : MonoBehaviour
{
    [SerializeField]
    private Text videoAdMoreIn;

    private int videoAdTimerId;
    private int adTokenId;
    private Timer videoAdTimer;
    private bool hasReachedCap;
    
    public void Setup(int adTokenId, bool hasReachedCap, bool isChapterBlocker = false, string capLocaString="")
    {
        this.adTokenId = adTokenId;
        // A chapter blocker is treated as capped, so HandleOnTick never overwrites the message set
        // below.
        this.hasReachedCap = hasReachedCap || isChapterBlocker;

        ///get the timer for this ad token, or the item timer if timer doesn't exist
        videoAdTimerId = -1;
        if (!AdManager.Instance.TryGetAdTimerFromAdToken(adTokenId, out videoAdTimerId))
        {
            videoAdTimerId = AdManager.Instance.AdTokenTimerItem;
        }
        ///update UI based on overlay type
        if (hasReachedCap || isChapterBlocker)
        {
            if (string.IsNullOrEmpty(capLocaString))
            {
                videoAdMoreIn.text = Zenlevel.Loca.Localization.GetLocaText("shop.item.cap.reached");
            }
            else
            {
                videoAdMoreIn.text = Zenlevel.Loca.Localization.GetLocaText(capLocaString);
            }
        }
    }

    void OnEnable()
    {
        if (videoAdTimer == null)
        {
            videoAdTimer = TimerManager.Instance.GetTimer(videoAdTimerId);
        }

        if (videoAdTimer != null)
        {
            videoAdTimer.OnTick += HandleOnTick;
        }
        else
        {
            Debug.LogWarning("No timer on this ad token!");
        }
    }

    void OnDisable()
    {
        if (videoAdTimer != null)
        {
            videoAdTimer.OnTick -= HandleOnTick;
        }
    }

    private void HandleOnTick(Timer timer)
    {
        // the overlay doesnt need to show time if the cap is reached
        if (hasReachedCap)
        {
            return;
        }
        var cap = AdManager.Instance.AdTokenCap;
        var value = ModelManager.Instance.Player.GetItemValue(adTokenId, PlayerInventoryType.Inventory);
        
        // Once the player holds as many tokens as the cap allows, the overlay hides itself, which
        // also runs OnDisable and drops the tick subscription.
        if (cap - value <= 0)
        {
            gameObject.SetActive(false);
            return;
        }
        
        // checking the item for its timer duration
        TimedItemPack temp = null;
        if (!ModelManager.Instance.ItemDatabase.TryGetItemById(videoAdTimerId, out temp))
        {
            return;
        }

        int itemDurationInSec = temp.TimerDurationInSec;
        long tickMultiplier = 1;
        // A TimeSpan tick is 100 ns, so seconds are multiplied by 10,000,000, and the long
        // multiplier keeps the product in long arithmetic. Example: a 300 s item with 125 s passed
        // leaves 175 s, shown as minutes 02 and seconds 55.
        TimeSpan itemTimerDuration = new TimeSpan(tickMultiplier * itemDurationInSec * 10000000);
        itemTimerDuration = itemTimerDuration - timer.TimePassed;        
        videoAdMoreIn.text =  Zenlevel.Loca.Localization.GetLocaText("ui.hud.more_ads_in",
                                   new System.Collections.Generic.KeyValuePair<string, string>[] {
                                   new System.Collections.Generic.KeyValuePair<string, string>("%minutes%", itemTimerDuration.Minutes.ToString("00")),
                                   new System.Collections.Generic.KeyValuePair<string, string>("%seconds%", itemTimerDuration.Seconds.ToString("00")) });
    }
}
