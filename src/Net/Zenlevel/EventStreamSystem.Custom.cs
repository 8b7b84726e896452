/*
 * Game-specific analytics payloads. Each serializable class derives from EventStreamBasicEvent,
 * hands a fixed event name to the base constructor, and carries that event's data in its
 * serialized fields. Callers create an instance and either set its public fields or pass values to
 * one of the few constructors that take them, then pass it on as an event. [System.Serializable]
 * on each class and [SerializeField] on each field keep the data visible to Unity's serializer.
 * HOGEventStreamContext is not an event but an editor-created asset that extends the shared
 * context, and several event classes mirror the parameters of FacebookManager's Log methods.
 */
namespace Net.Zenlevel
{
    /// <summary>
    /// Sent as "achieved_level"; level is a string here, the same type that
    /// FacebookManager.LogAchievedLevelEvent takes.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamAchievedLevel : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string level;

        public HOGEventStreamAchievedLevel() : base("achieved_level")
        {
        }
    }

    /// <summary>
    /// Sent as "appsflyer_attribution". Every field is a string, so callers turn numbers, flags and
    /// times into text before filling it, and any field left unset stays null.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamAppFlyerAttribution : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string af_status;
        [UnityEngine.SerializeField]
        public string af_message;
        [UnityEngine.SerializeField]
        public string media_source;
        [UnityEngine.SerializeField]
        public string campaign;
        [UnityEngine.SerializeField]
        public string clickid;
        [UnityEngine.SerializeField]
        public string af_siteid;
        [UnityEngine.SerializeField]
        public string af_sub1;
        [UnityEngine.SerializeField]
        public string af_sub2;
        [UnityEngine.SerializeField]
        public string af_sub3;
        [UnityEngine.SerializeField]
        public string af_sub4;
        [UnityEngine.SerializeField]
        public string af_sub5;
        [UnityEngine.SerializeField]
        public string af_keywords;
        [UnityEngine.SerializeField]
        public string click_time;
        [UnityEngine.SerializeField]
        public string install_time;
        [UnityEngine.SerializeField]
        public string agency;
        [UnityEngine.SerializeField]
        public string http_referrer;
        [UnityEngine.SerializeField]
        public string af_channel;
        [UnityEngine.SerializeField]
        public string is_fb;
        [UnityEngine.SerializeField]
        public string adgroup;
        [UnityEngine.SerializeField]
        public string adgroup_id;
        [UnityEngine.SerializeField]
        public string campaign_id;
        [UnityEngine.SerializeField]
        public string adset;
        [UnityEngine.SerializeField]
        public string adset_id;
        [UnityEngine.SerializeField]
        public string ad_id;

        public HOGEventStreamAppFlyerAttribution() : base("appsflyer_attribution")
        {
        }
    }

    /// <summary>
    /// Sent as "completed_tutorial" with the same two values that
    /// FacebookManager.LogCompletedTutorialEvent takes, but success stays a bool here, while that
    /// method converts it to 1 or 0.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamCompletedTutorial : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string content_id;
        [UnityEngine.SerializeField]
        public bool success;

        public HOGEventStreamCompletedTutorial() : base("completed_tutorial")
        {
        }
    }

    /// <summary>
    /// An asset type rather than an event: CreateAssetMenu lets it be created from the editor's
    /// Create menu, and it adds uname and level to the base EventStreamContext under a "HOG
    /// Context" inspector header.
    /// </summary>
    [UnityEngine.CreateAssetMenu]
    public class HOGEventStreamContext : EventStreamContext
    {
        [UnityEngine.Header("HOG Context")]
        public string uname;
        public int level;
    }

    /// <summary>
    /// Sent as "button_clicked", the same name HOGEventButtonClicked uses. Here the fields are
    /// private and set through the constructor in the order button_id, element_id, duration, and
    /// SerializeField keeps these private fields in Unity serialization.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamButtonClickedEvt : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        private string button_id;
        [UnityEngine.SerializeField]
        private string element_id;
        [UnityEngine.SerializeField]
        private string match_id;
        [UnityEngine.SerializeField]
        private int duration;

        public HOGEventStreamButtonClickedEvt(string button_id, string element_id, int duration) : base("button_clicked")
        {
            this.button_id = button_id;
            this.element_id = element_id;
            this.duration = duration;
        }
    }

    /// <summary>
    /// Sent as "initiated_checkout". Its fields match the parameters of
    /// FacebookManager.LogInitiatedCheckoutEvent, which takes the price as a double and narrows it
    /// to float, the same precision total_price holds here.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamInitiatedCheckout : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int num_items;
        [UnityEngine.SerializeField]
        public string content_id;
        [UnityEngine.SerializeField]
        public string currency;
        [UnityEngine.SerializeField]
        public float total_price;
        [UnityEngine.SerializeField]
        public bool payment_info_available;
        public HOGEventStreamInitiatedCheckout() : base("initiated_checkout")
        {
        }
    }

    /// <summary>
    /// Sent as "launched_app" and carries no payload beyond what EventStreamBasicEvent adds.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamLaunchedApp : EventStreamBasicEvent
    {
        public HOGEventStreamLaunchedApp() : base("launched_app")
        {
        }
    }

    /// <summary>
    /// Sent as "purchased". Because price is a float, a double price such as 4.99 is stored as the
    /// nearest float, about 4.9899998.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamPurchased : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int num_items;
        [UnityEngine.SerializeField]
        public string content_type;
        [UnityEngine.SerializeField]
        public string content_id;
        [UnityEngine.SerializeField]
        public string currency;
        [UnityEngine.SerializeField]
        public float price;

        public HOGEventStreamPurchased() : base("purchased")
        {
        }
    }

    /// <summary>
    /// Sent as "purchased_cancelled". It has the five fields of HOGEventStreamPurchased plus
    /// description, matching the parameters of FacebookManager.LogPurchasedCancelledEvent.
    /// </summary>
    [System.Serializable]
    public class HOGEventStreamPurchasedCancelled : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int num_items;
        [UnityEngine.SerializeField]
        public string content_type;
        [UnityEngine.SerializeField]
        public string content_id;
        [UnityEngine.SerializeField]
        public string currency;
        [UnityEngine.SerializeField]
        public float price;
        [UnityEngine.SerializeField]
        public string description;
        public HOGEventStreamPurchasedCancelled() : base("purchased_cancelled")
        {
        }
    }

    /// <summary>
    /// Sent as "funnel". firstplay is declared int, not bool, so whatever number the caller sets is
    /// sent as it is.
    /// </summary>
    [System.Serializable]
    public class HOGEventFunnel : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int step;
        [UnityEngine.SerializeField]
        public string name;
        [UnityEngine.SerializeField]
        public string platform_id;
        [UnityEngine.SerializeField]
        public int firstplay;

        public HOGEventFunnel() : base("funnel")
        {
        }
    }

    /// <summary>
    /// Sent as "hidden_object_found". story_mode, level and has_zoom are ints, location, scene_name
    /// and chapter are strings, and each of the three duration_since_* values is its own int field.
    /// </summary>
    [System.Serializable]
    public class HOGEventHiddenObjectFound : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string item_id;
        [UnityEngine.SerializeField]
        public string location;
        [UnityEngine.SerializeField]
        public int story_mode;
        [UnityEngine.SerializeField]
        public int level;
        [UnityEngine.SerializeField]
        public int duration_since_start;
        [UnityEngine.SerializeField]
        public int duration_since_last_item_found;
        [UnityEngine.SerializeField]
        public int duration_since_item_was_asked;
        [UnityEngine.SerializeField]
        public int has_zoom;
        [UnityEngine.SerializeField]
        public string scene_name;
        [UnityEngine.SerializeField]
        public string chapter;

        public HOGEventHiddenObjectFound() : base("hidden_object_found")
        {
        }
    }

    /// <summary>
    /// Sent as "hint_displayed", a name that does not follow the class name, so look for hint
    /// events in the stream under that string.
    /// </summary>
    [System.Serializable]
    public class HOGEventHintUsed : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string item_id;
        [UnityEngine.SerializeField]
        public string element_id;
        [UnityEngine.SerializeField]
        public string location;
        [UnityEngine.SerializeField]
        public int story_mode;
        [UnityEngine.SerializeField]
        public int level;
        [UnityEngine.SerializeField]
        public int duration_since_last_item_found;
        public HOGEventHintUsed() : base("hint_displayed")
        {
        }
    }

    /// <summary>
    /// Sent as "item_incoming". Its fields are identical to HOGEventItemOutgoing, so only the event
    /// name tells the two directions apart; item_id is an int while transaction_id is a string.
    /// </summary>
    [System.Serializable]
    public class HOGEventItemIncoming : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int item_amount;
        [UnityEngine.SerializeField]
        public string item_name;
        [UnityEngine.SerializeField]
        public string item_subtype;
        [UnityEngine.SerializeField]
        public int item_id;
        [UnityEngine.SerializeField]
        public int is_rc_transaction;
        [UnityEngine.SerializeField]
        public string transaction_id;
        [UnityEngine.SerializeField]
        public int level;
        public HOGEventItemIncoming() : base("item_incoming")
        {
        }
    }

    /// <summary>
    /// Sent as "stock". It shares the item fields of the incoming and outgoing events but has no
    /// transaction fields, and it adds logincount, as HOGEventUserLogin does.
    /// </summary>
    [System.Serializable]
    public class HOGEventStock : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int item_amount;
        [UnityEngine.SerializeField]
        public string item_name;
        [UnityEngine.SerializeField]
        public string item_subtype;
        [UnityEngine.SerializeField]
        public int item_id;
        [UnityEngine.SerializeField]
        public int logincount;
        [UnityEngine.SerializeField]
        public int level;
        public HOGEventStock() : base("stock")
        {
        }
    }

    /// <summary>
    /// Sent as "item_outgoing", the counterpart of HOGEventItemIncoming with the same fields.
    /// </summary>
    [System.Serializable]
    public class HOGEventItemOutgoing : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int item_amount;
        [UnityEngine.SerializeField]
        public string item_name;
        [UnityEngine.SerializeField]
        public string item_subtype;
        [UnityEngine.SerializeField]
        public int item_id;
        [UnityEngine.SerializeField]
        public int is_rc_transaction;
        [UnityEngine.SerializeField]
        public string transaction_id;
        [UnityEngine.SerializeField]
        public int level;

        public HOGEventItemOutgoing() : base("item_outgoing")
        {
        }
    }

    /// <summary>
    /// Sent as "scene_started". location, story_mode, replay, scene_name, chapter, beat and
    /// session_connection also appear on HOGEventSceneFinished, while referer is found only here.
    /// </summary>
    [System.Serializable]
    public class HOGEventSceneStarted : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string location;
        [UnityEngine.SerializeField]
        public int story_mode;
        [UnityEngine.SerializeField]
        public int replay;
        [UnityEngine.SerializeField]
        public string scene_name;
        [UnityEngine.SerializeField]
        public string chapter;
        [UnityEngine.SerializeField]
        public int beat;
        [UnityEngine.SerializeField]
        public string referer;
        [UnityEngine.SerializeField]
        public string session_connection;

        public HOGEventSceneStarted() : base("scene_started")
        {
        }
    }

    /// <summary>
    /// Sent as "gamemode_ended". success is an int here, unlike the bool success of
    /// HOGEventStreamCompletedTutorial.
    /// </summary>
    [System.Serializable]
    public class HOGEventGameModeEnded : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string location;
        [UnityEngine.SerializeField]
        public int story_mode;
        [UnityEngine.SerializeField]
        public string scene_name;
        [UnityEngine.SerializeField]
        public string game_mode;
        [UnityEngine.SerializeField]
        public int duration;
        [UnityEngine.SerializeField]
        public int objects_found;
        [UnityEngine.SerializeField]
        public int success;
        [UnityEngine.SerializeField]
        public int xp_gain;
        public HOGEventGameModeEnded() : base("gamemode_ended")
        {
        }
    }

    /// <summary>
    /// Sent as "dialogue_clicked" despite the class name; duration, narrative_steps,
    /// narrative_skips and dialogue_id travel together.
    /// </summary>
    [System.Serializable]
    public class HOGEventNarrativeEnd : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int duration;
        [UnityEngine.SerializeField]
        public int narrative_steps;
        [UnityEngine.SerializeField]
        public int narrative_skips;
        [UnityEngine.SerializeField]
        public string dialogue_id;

        public HOGEventNarrativeEnd() : base("dialogue_clicked")
        {
        }
    }

    /// <summary>
    /// Sent as "scene_finished". It adds duration, no_clicks and xp_gain to the values that the
    /// scene_started event carries.
    /// </summary>
    [System.Serializable]
    public class HOGEventSceneFinished : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string location;
        [UnityEngine.SerializeField]
        public int duration;
        [UnityEngine.SerializeField]
        public int story_mode;
        [UnityEngine.SerializeField]
        public int replay;
        [UnityEngine.SerializeField]
        public int no_clicks;
        [UnityEngine.SerializeField]
        public string chapter;
        [UnityEngine.SerializeField]
        public int beat;
        [UnityEngine.SerializeField]
        public string scene_name;
        [UnityEngine.SerializeField]
        public int xp_gain;
        [UnityEngine.SerializeField]
        public string session_connection;
        public HOGEventSceneFinished() : base("scene_finished")
        {
        }
    }

    /// <summary>
    /// Sent as "quest_end". The four quest events (offered, start, end, failed) carry the same
    /// quest_id and character strings and differ only in event name.
    /// </summary>
    [System.Serializable]
    public class HOGEventQuestEnd : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string quest_id;
        [UnityEngine.SerializeField]
        public string character;
        public HOGEventQuestEnd() : base("quest_end")
        {
        }
    }

    /// <summary>
    /// Sent as "quest_failed".
    /// </summary>
    [System.Serializable]
    public class HOGEventQuestFailed : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string quest_id;
        [UnityEngine.SerializeField]
        public string character;
        public HOGEventQuestFailed() : base("quest_failed")
        {
        }
    }

    /// <summary>
    /// Sent as "quest_offered".
    /// </summary>
    [System.Serializable]
    public class HOGEventQuestOffered : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string quest_id;
        [UnityEngine.SerializeField]
        public string character;
        public HOGEventQuestOffered() : base("quest_offered")
        {
        }
    }

    /// <summary>
    /// Sent as "quest_start".
    /// </summary>
    [System.Serializable]
    public class HOGEventQuestStart : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string quest_id;
        [UnityEngine.SerializeField]
        public string character;
        public HOGEventQuestStart() : base("quest_start")
        {
        }
    }

    /// <summary>
    /// Sent as "open_shop". from is a keyword only inside query expressions, so it works as a field
    /// name here.
    /// </summary>
    [System.Serializable]
    public class HOGEventOpenShop : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string from;
        [UnityEngine.SerializeField]
        public string category;
        public HOGEventOpenShop() : base("open_shop")
        {
        }
    }

    /// <summary>
    /// Sent as "ad_watched"; all four values are strings, network_reach included.
    /// </summary>
    [System.Serializable]
    public class HOGEventAdWatched : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string ad_type;
        [UnityEngine.SerializeField]
        public string ad_status;
        [UnityEngine.SerializeField]
        public string ad_source;
        [UnityEngine.SerializeField]
        public string network_reach;
        public HOGEventAdWatched() : base("ad_watched")
        {
        }
    }

    /// <summary>
    /// Sent as "user_logout"; the payload is four int counters and no strings.
    /// </summary>
    [System.Serializable]
    public class HOGEventUserLogout : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int play_time;
        [UnityEngine.SerializeField]
        public int beats;
        [UnityEngine.SerializeField]
        public int energy;
        [UnityEngine.SerializeField]
        public int scenes_played;

        public HOGEventUserLogout() : base("user_logout")
        {
        }
    }

    /// <summary>
    /// Sent as "user_login", with the same logincount and level pair that HOGEventStock carries.
    /// </summary>
    [System.Serializable]
    public class HOGEventUserLogin : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public int logincount;
        [UnityEngine.SerializeField]
        public int level;
        public HOGEventUserLogin() : base("user_login")
        {
        }
    }

    /// <summary>
    /// Sent as "zoom", with the scene_name, location, story_mode, chapter and beat values that the
    /// scene events also carry.
    /// </summary>
    [System.Serializable]
    public class HOGEventZoom : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string scene_name;
        [UnityEngine.SerializeField]
        public string location;
        [UnityEngine.SerializeField]
        public int story_mode;
        [UnityEngine.SerializeField]
        public string chapter;
        [UnityEngine.SerializeField]
        public int beat;

        public HOGEventZoom() : base("zoom")
        {
        }
    }

    /// <summary>
    /// Sent as "button_clicked" like HOGEventStreamButtonClickedEvt, but its fields are public, are
    /// set after construction, and include no match_id.
    /// </summary>
    [System.Serializable]
    public class HOGEventButtonClicked : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public string button_id;
        [UnityEngine.SerializeField]
        public string element_id;
        [UnityEngine.SerializeField]
        public int duration;

        public HOGEventButtonClicked() : base("button_clicked")
        {
        }
    }

	/// <summary>
	/// Sent as "debug_batman_client". The only constructor takes the message and stores it.
	/// </summary>
	[System.Serializable]
	public class HOGEventDebugBatman : EventStreamBasicEvent
	{
		[UnityEngine.SerializeField]
		public string message;

		public HOGEventDebugBatman(string message) : base("debug_batman_client")
		{
			this.message = message;
		}
	}

    /// <summary>
    /// Sent as "debug_map_platform_id". The constructor's argument order differs from the field
    /// order: uid fills playerId, previousUid fills previousPlayerId, uidRemote fills
    /// playerIdRemote and previousUidRemote fills previousPlayerIdRemote, so each current id comes
    /// before its previous one.
    /// </summary>
    [System.Serializable]
    public class HOGEventMapPlatformId : EventStreamBasicEvent
    {
        [UnityEngine.SerializeField]
        public bool succesful;
        [UnityEngine.SerializeField]
        public string previousPlayerId;
        [UnityEngine.SerializeField]
        public string playerId;
        [UnityEngine.SerializeField]
        public string previousPlayerIdRemote;
        [UnityEngine.SerializeField]
        public string playerIdRemote;

        public HOGEventMapPlatformId(bool succesful, string uid, string previousUid, string uidRemote, string previousUidRemote) : base("debug_map_platform_id")
        {
            this.succesful = succesful;
            this.previousPlayerId = previousUid;
            this.playerId = uid;
            this.playerIdRemote = uidRemote;
            this.previousPlayerIdRemote = previousUidRemote;
        }
    }
}
