/*
 * Plays game audio through FMOD Studio. Awake sets up the listener and records whether FMOD works.
 * Initialize loads the strings and main banks from asset bundles, and the main bank's callback
 * runs InternalInitialization, which loads music and UI banks, starts metagame music, hooks sounds
 * to signals and applies saved volumes. Events are played by path, and instances kept for
 * non-fire-and-forget playback live in evtInstances so later stop, state and parameter calls reach
 * the same instance. banksLoaded keeps any bank from loading twice, and OnDestroy stops cached
 * instances and unloads banks.
 */
using System;
using System.Collections.Generic;
using Zenlevel.AssetBundle;
using Zenlevel.HOG;
using Zenlevel.HOG.DialogueSystem;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Inventory;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Logging;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Quests;
using Zenlevel.HOG.Settings;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Metagame;
using Zenlevel.Logging;
using FMOD.Studio;
using UnityEngine;

namespace Zenlevel.HOG.Audio {
  /// <summary>
  /// An empty menu path keeps this component out of Unity's Add Component menu.
  /// </summary>
  [AddComponentMenu("")]
  public class HOGAudioManager : ASingleton<HOGAudioManager>, IHOGInitializable {
    /// <summary>
    /// This is the smallest VCA volume change that SetVcaVolume writes. For example, a current
    /// volume of 0.9995 and a target of 1.0 differ by 0.0005, so setVolume is not called.
    /// </summary>
    private const float MIN_VOLUME_DIFF_THRESHOLD = 0.001f;

    /// <summary>
    /// This public list of bank names is not read by this class, which loads its banks through the
    /// private constants below.
    /// </summary>
    public static readonly string[] BUILTIN_BANKS = {"fmod_main", "fmod_main_strings", "fmod_ingame_ui", "fmod_metagame_ui"};

    #region Banks & Events
    private const string BANK_MAIN = "fmod_main";
    private const string BANK_UI_INGAME = "fmod_ingame_ui";
    private const string BANK_UI_METAGAME = "fmod_metagame_ui";
    /// <summary>
    /// Music banks are loaded by name in InternalInitialization, unlike the main and UI banks,
    /// which arrive from asset bundles as TextAssets.
    /// </summary>
    private const string BANK_MUSIC_INGAME = "fmod_music_ingame_1";
    private const string BANK_MUSIC_METAGAME = "fmod_music_metagame";

    /// <summary>
    /// GetEvtName4Music maps MusicSection values onto these two paths, and RetrieveInstance
    /// resolves them to GUIDs.
    /// </summary>
    private const string EVENT_MUSIC_INGAME = "event:/music/ingame_1";
    private const string EVENT_MUSIC_METAGAME = "event:/music/metagame_1";
    public const string EVENT_MUSIC_QUEST_COMPLETED = "event:/music/music_character_quest_complete";
    public const string EVENT_MUSIC_LOADING_SCENE = "event:/music/music_loading_screen";
    public const string EVENT_MUSIC_CHAPTER_UNLOCK = "event:/music/music_chapter_unlock";

    public const string EVENT_IG_HINT_COMPASS = "event:/ingame/bonus_compass";
    public const string EVENT_IG_HINT = "event:/ingame/booster/bonus_hint";
    public const string EVENT_IG_HINT_EXPIRED = "event:/ingame/bonus_hint_expired";
    public const string EVENT_IG_CAM_UV_ON = "event:/ingame/camera/camera_uv_on";
    public const string EVENT_IG_CAM_UV_OFF = "event:/ingame/camera/camera_uv_off";
    public const string EVENT_IG_CAM_UV_SWEEP = "event:/ingame/camera/camera_uv_sweep";
    public const string EVENT_IG_CAM_PIC_TOOK = "event:/ingame/camera/camera_pic_taken";
    public const string EVENT_IG_COUNTER_TICK = "event:/ingame/counter_number";
    public const string EVENT_IG_COUNTER_START = "event:/ingame/counter_start";
    public const string EVENT_IG_EVIDENCE = "event:/ingame/evidence_found";
    public const string EVENT_IG_GRAB = "event:/ingame/grab";
    public const string EVENT_IG_LOOT_FOUND = "event:/ingame/loot_found";
    public const string EVENT_IG_PHONE_SENDER_CHANGED = "event:/ingame/phone/phone_sender_changed";
    public const string EVENT_IG_SMS_IN = "event:/ingame/phone/phone_sms_recieved";
    public const string EVENT_IG_SMS_OUT = "event:/ingame/phone/phone_sms_send";
    public const string EVENT_IG_RESULT_COUNT = "event:/ingame/result screen/ui_result_count";
    public const string EVENT_IG_RESULT_IN = "event:/ingame/result screen/ui_result_screen_slide_in";
    public const string EVENT_IG_RESULT_OVER = "event:/ingame/result screen/ui_result_small_slide_in";
    public const string EVENT_IG_INSP_CLUE = "event:/ingame/inspectables/inspectable_clue";
    public const string EVENT_IG_INSP_SNAPSHOT = "event:/ingame/inspectables/inspectables_clue_animation";
    public const string EVENT_IG_INSP_COMPLETE = "event:/ingame/inspectables/inspectable_clue_complete";
    public const string EVENT_IG_INSP_NO_CLUE = "event:/ingame/inspectables/inspectable_move_noclue";
    public const string EVENT_IG_HEAD_DISCOVERY = "event:/ingame/storysounds/stinger8";
    public const string EVENT_IG_COUNTDOWN = "event:/ingame/countdown_number";

    public const string EVENT_UI_BUTTON = "event:/ui/ui_generic_button";
    public const string EVENT_UI_CLOSE = "event:/ui/ui_generic_close";
    public const string EVENT_UI_OPEN = "event:/ui/ui_generic_popup_open";
    public const string EVENT_UI_TOOLTIP = "event:/ui/ui_tooltipp";
    public const string EVENT_UI_BUTTON_STORYMAP = "event:/ui/ui_storymap_button";
    public const string EVENT_CURRENCY_COIN_GET = "event:/ui/ui_pay_coins_get";
    public const string EVENT_CURRENCY_COIN_USE = "event:/ui/ui_pay_coins_loose";
    public const string EVENT_CURRENCY_ENERGY_GET = "event:/ui/ui_pay_energy_get";
    public const string EVENT_CURRENCY_ENERGY_USE = "event:/ui/ui_pay_energy_loose";
    public const string EVENT_MG_LEVEL_UP = "event:/ui/ui_character_trust_level_up";
    public const string EVENT_MG_SCENE_START = "event:/ui/ui_map_start_scene";
    public const string EVENT_MG_SCENE_UNLOCK = "event:/ui/ui_map_unlock_scene";
    public const string EVENT_MG_COINS_PLUS = "event:/ui/ui_pay_coins";
    public const string EVENT_MG_COINS_MIN = "event:/ui/ui_pay_coins_deducted";
    public const string EVENT_MG_ENERGY_PLUS = "event:/ui/ui_pay_energy_get";
    public const string EVENT_MG_ENERGY_MINUS = "event:/ui/ui_pay_energy_loose";
    public const string EVENT_MG_BOOSTER_SELECT = "event:/ui/ui_starting_booster_select";
    public const string EVENT_MG_BOOSTER_DESELECT = "event:/ui/ui_starting_booster_deselect";
    public const string EVENT_MG_TIMER_START = "event:/ui/ui_timer_start";
    public const string EVENT_MG_TOOLTIP = "event:/ui/ui_tooltipp";
    public const string EVENT_MG_RESULT_MASTERY = "event:/ingame/result screen/ui_result_mastery_up";
    public const string EVENT_MG_RESULT_MASTERY_LVL_UP = "event:/ingame/result screen/ui_result_mastery_level_up";
    public const string EVENT_MG_DIALOG_TYPING = "event:/ui/ui_text_typing";
    public const string EVENT_MG_DIALOG_NEW_CHAR = "event:/ui/ui_text_new_window";
    public const string EVENT_MG_SMS_POP_UP = "event:/ingame/phone/phone_popup";
    public const string EVENT_MG_SMS_HIDE = "event:/ingame/phone/phone_popup_close";
    public const string EVENT_MG_SCENE_LOADING_PRESS_PLAY = "event:/ui/ui_ingame_loading_taptostart";

    /// <summary>
    /// Snapshot paths go through the same PlayEvent and StopEvent handling as event paths, but none
    /// is played inside this class.
    /// </summary>
    public const string SNAPSHOT_CUTSCENE = "snapshot:/cutscene_ingame";
    public const string SNAPSHOT_INSPECTABLE = "snapshot:/inspectable";
    public const string SNAPSHOT_RESULTSCREEN = "snapshot:/resultscreen";
    public const string SNAPSHOT_STARTSCREEN = "snapshot:/start_screen";

    /// <summary>
    /// SetVolumes uses these VCA paths to switch music and sound effects separately between volume
    /// 1 and volume 0.
    /// </summary>
    public const string VCA_SFX = "vca:/VCA SFX";
    public const string VCA_MUSIC = "vca:/VCA music";
    #endregion

    /// <summary>
    /// News has no music event: GetEvtName4Music returns null for it, so PlayMusic(News) starts
    /// nothing but still records News as the current section.
    /// </summary>
    public enum MusicSection {
      None,
      Metagame,
      InGame,
      News
    }

    /// <summary>
    /// Holds the state last passed to FMOD's MuteAllEvents by Mute, so a repeated call with the
    /// same value is skipped.
    /// </summary>
    public bool IsMutted {get; private set;}

    public MusicSection CurrentMusicSession { get { return currentMusicSession; } }
    private MusicSection currentMusicSession;

    /// <summary>
    /// Names of banks this class has loaded. A name is added before its load is attempted and is
    /// removed only by UnloadBank or by the clear in OnDestroy.
    /// </summary>
    private readonly HashSet<string> banksLoaded = new HashSet<string>();
    /// <summary>
    /// Instances keyed by event path. Only instances created with register set are stored here;
    /// fire-and-forget plays are not stored, because they are released right after starting.
    /// </summary>
    private readonly Dictionary<string, EventInstance> evtInstances = new Dictionary<string, EventInstance>();

    /// <summary>
    /// Cleared when FMOD throws SystemNotInitializedException in Awake or Initialize, and nothing
    /// here sets it back. Public audio methods return early while it is false.
    /// </summary>
    private bool isFmodWorking = true;

    protected override void Awake() {
      base.Awake();
      try {
        // The setup is wrapped so that an uninitialized FMOD system disables audio instead of
        // failing Awake. Listener 0 is attached to this object.
        FMODUnity.RuntimeUtils.EnforceLibraryOrder();
        FMODUnity.RuntimeManager.HasListener[0] = true;
        FMODUnity.RuntimeManager.SetListenerLocation(0, gameObject, null);
      } catch (FMODUnity.SystemNotInitializedException e) {
        isFmodWorking = false;
        HogLog.LogError(e.Message, LogChannel.Audio);
      }
    }

    public void Initialize() {
      if (!isFmodWorking) {
        return;
      }

      try {
        // The library check runs again here; a failure logs the error and returns before any bank
        // is requested.
        FMODUnity.RuntimeUtils.EnforceLibraryOrder();
      } catch (FMODUnity.SystemNotInitializedException e) {
        isFmodWorking = false;
        HogLog.LogError(e.Message, LogChannel.Audio);
      }

      if (!isFmodWorking) {
        return;
      }

      // The strings bank and the main bank are requested separately. Only the main bank's callback
      // starts InternalInitialization, so the rest of the setup waits for that bank.
      AssetBundleManager.LoadAssetPrefab<TextAsset>("fmod_main.strings", delegate(string name, TextAsset asset) {
        LoadBank(asset);
      }, AssetBundleManager.BundleUnloadMode.UnloadAll);
      AssetBundleManager.LoadAssetPrefab<TextAsset>(BANK_MAIN, delegate(string name, TextAsset asset) {
        LoadBank(asset, false, true);
        InternalInitialization();
      }, AssetBundleManager.BundleUnloadMode.UnloadAll);
    }

    /// <summary>
    /// Runs after the main bank is loaded. The music banks load by name and block through
    /// WaitForAllLoads before PlayMusic, so the metagame event can be created. The UI banks come
    /// later from asset bundles, so their events work only after those callbacks run.
    /// </summary>
    private void InternalInitialization() {
      LoadBank(BANK_MUSIC_INGAME, debug:true);
      LoadBank(BANK_MUSIC_METAGAME, debug:true);
      PlayMusic(MusicSection.Metagame);

      AssetBundleManager.LoadAssetPrefab<TextAsset>(BANK_UI_INGAME, delegate(string name, TextAsset asset) {
        LoadBank(asset, false, true);
      }, AssetBundleManager.BundleUnloadMode.UnloadAll);
      AssetBundleManager.LoadAssetPrefab<TextAsset>(BANK_UI_METAGAME, delegate(string name, TextAsset asset) {
        LoadBank(asset, false, true);
      }, AssetBundleManager.BundleUnloadMode.UnloadAll);

      Signals.Get<LootFoundSignal>().AddListener(OnLootFoundCallback);
      Signals.Get<Zenlevel.HOG.UI.TooltipDisplayedSignal>().AddListener(OnTooltipCallback);
      Signals.Get<HideSMSNotificationSignal>().AddListener(OnSMSHideCallback);
      Signals.Get<DisplaySMSNotificationSignal>().AddListener(OnSMSPopupCallback);
      Signals.Get<InspectablesHotSpotFound>().AddListener(OnHotSpotFound);
      Signals.Get<InspectablesAllHotSpotsFound>().AddListener(OnInspectablesComplete);
      
      // Applies the saved music and sound effect on/off settings once the setup is done.
      UpdateVolumes();
    }

    /// <summary>
    /// Returns false when FMOD is disabled, so a caller that polls this sees loading as finished.
    /// </summary>
    public bool IsAnyBankLoading() {
      if (!isFmodWorking) {
        return false;
      }

      return FMODUnity.RuntimeManager.AnyBankLoading();
    }

    private void OnInspectablesComplete()
    {
      PlayEvent(EVENT_IG_INSP_COMPLETE);
    }

    private void OnHotSpotFound(InspectablesGameModeData arg1, InspectableHotSpot arg2)
    {
    }

    private void OnSMSHideCallback()
    {
      PlayEvent(EVENT_MG_SMS_HIDE);
    }

    private void OnSMSPopupCallback(SMSCharacterConfiguration arg1, bool arg2, bool arg3)
    {
      PlayEvent(EVENT_MG_SMS_POP_UP);
    }

    /// <summary>
    /// Hard currency plays no sound. Energy uses a kept instance (fireAndForget false), so
    /// IsEventPlaying can skip a new start while one still sounds. Coins play the gain sound for
    /// every positive delta but the loss sound only for visual index 0; for example, three elements
    /// with delta -5 give one loss sound. A delta of 0 counts as a loss in both branches.
    /// </summary>
    public void PlayFlyingElementSound(FlyingElementVO vo, int currencyVisualIndex) {
      switch (vo.Currency) {
        case CurrencyType.HardCurrency:
          return;
      }
      if (CurrencyType.Energy == vo.Currency){
        string evt = vo.AmountDelta > 0 ? EVENT_CURRENCY_ENERGY_GET : EVENT_CURRENCY_ENERGY_USE;
        if (!IsEventPlaying(evt)){
          PlayEvent(evt, false);
        }
      } else if (CurrencyType.SoftCurrency == vo.Currency){
        if (vo.AmountDelta > 0){
          PlayEvent(EVENT_CURRENCY_COIN_GET);
        } else if (currencyVisualIndex == 0){
          PlayEvent(EVENT_CURRENCY_COIN_USE);
        }
      }
    }

    private void OnTooltipCallback(TooltipComponent arg1)
    {
      PlayEvent(EVENT_UI_TOOLTIP);
    }

    private void OnLootFoundCallback(HiddenObject arg1, Loot arg2)
    {
      PlayEvent(EVENT_IG_LOOT_FOUND);
    }

    /// <summary>
    /// Returns the cached instance for the path if it is still valid; otherwise creates one from
    /// the path's GUID. An invalid result or any exception is logged and yields null. With register
    /// false, a new instance is not cached, but an existing cached one is still returned.
    /// </summary>
    private EventInstance RetrieveInstance(string evtPath, bool register=true) {
      if (string.IsNullOrEmpty(evtPath)) {
        return null;
      }

      EventInstance instance;
      if (evtInstances.TryGetValue(evtPath, out instance) && instance.isValid()) {
        return instance;
      }

      try {
        instance = FMODUnity.RuntimeManager.CreateInstance(FMODUnity.RuntimeManager.PathToGUID(evtPath));
        if (!instance.isValid()) {
          throw new Exception(string.Format("Event '{0}' is not valid", evtPath));
        }

        if (register) {
          evtInstances[evtPath] = instance;
        }
      } catch (Exception e) {
        HogLog.LogError(e.Message, LogChannel.Audio);
        instance = null;
      }

      return instance;
    }

    /// <summary>
    /// Loads a bank from a TextAsset, keyed by the asset's name. Returns false when FMOD is off,
    /// the name is already recorded, or the load throws. The name is recorded before loading, so a
    /// later call does not retry a bank that threw.
    /// </summary>
    public bool LoadBank(TextAsset bank, bool loadSamples=false, bool debug=false) {
      if (!isFmodWorking) {
        return false;
      }

      string bankName = bank.name;
      if (banksLoaded.Contains(bankName)) {
        return false;
      }
      banksLoaded.Add(bankName);

      bool success = true;
      try {
        FMODUnity.RuntimeManager.LoadBank(bank, loadSamples);

        if (debug) {
        }
      } catch (FMODUnity.BankLoadException bankLoadException) {
        Debug.LogException(bankLoadException);
        HogLog.LogError(string.Format("Bank '{0}' Load Failed. Error: " + bankLoadException.Message, bankName), LogChannel.Audio);
        success = false;
      }

      // Blocks until FMOD finishes every pending bank load, so events in the bank can be created
      // as soon as this returns.
      FMODUnity.RuntimeManager.WaitForAllLoads();

      return success;
    }

    /// <summary>
    /// Same flow as the TextAsset overload, but FMOD resolves the bank by name. Both overloads
    /// share banksLoaded, so a matching name loaded through one is skipped by the other.
    /// </summary>
    public bool LoadBank(String bankName, bool loadSamples=false, bool debug=false) {
      if (!isFmodWorking) {
        return false;
      }

      if (banksLoaded.Contains(bankName)) {
        return false;
      }
      banksLoaded.Add(bankName);

      bool success = true;
      try {
        FMODUnity.RuntimeManager.LoadBank(bankName, loadSamples);

        if (debug) {
        }
      } catch (FMODUnity.BankLoadException bankLoadException) {
        Debug.LogException(bankLoadException);
        HogLog.LogError(string.Format("Bank '{0}' Load Failed. Error: " + bankLoadException.Message, bankName), LogChannel.Audio);
        success = false;
      }

      FMODUnity.RuntimeManager.WaitForAllLoads();

      return success;
    }

    /// <summary>
    /// Calls to this method are compiled only when FMOD_DEBUG_BANKS is defined. It looks up a
    /// loaded bank by name and collects its event paths, logging and returning if either FMOD query
    /// fails.
    /// </summary>
    [System.Diagnostics.Conditional("FMOD_DEBUG_BANKS")]
    private void DebugBank(string bankName) {
      FMOD.RESULT res;

      FMOD.Studio.Bank bank;
      res = FMODUnity.RuntimeManager.StudioSystem.getBank(bankName, out bank);
      if (res != FMOD.RESULT.OK) {
        HogLog.LogError(string.Format("No Bank found with Name '{0}'. Result: {1}", bankName, res), LogChannel.Audio);
        return;
      }

      FMOD.Studio.EventDescription[] descriptions;
      res = bank.getEventList(out descriptions);
      if (res != FMOD.RESULT.OK) {
        HogLog.LogError(string.Format("No event list found for bank '{0}'", bankName), LogChannel.Audio);
        return;
      }

      List<string> list = new List<string>();
      string outPath;
      foreach (FMOD.Studio.EventDescription desc in descriptions) {
        desc.getPath(out outPath);
        list.Add(outPath);
      }
    }

    /// <summary>
    /// Returns false for names this class never loaded, so those banks are left alone. The name is
    /// removed from banksLoaded before FMOD unloads the bank.
    /// </summary>
    public bool UnloadBank(string bankName) {
      if (!isFmodWorking) {
        return false;
      }

      if (!banksLoaded.Contains(bankName)) {
        return false;
      }

      banksLoaded.Remove(bankName);
      FMODUnity.RuntimeManager.UnloadBank(bankName);

      return true;
    }

    /// <summary>
    /// Sets parameters on the cached instance for the path, creating and registering one if needed.
    /// Values set here therefore apply to a later PlayEvent of the same path with fireAndForget
    /// false.
    /// </summary>
    public bool SetEventParameters(string evtPath, params KeyValuePair<string, float>[] parameters) {
      if (!isFmodWorking) {
        return false;
      }

      EventInstance instance = RetrieveInstance(evtPath);

      if (null == instance) {
        return false;
      }

      foreach (KeyValuePair<string, float> parameter in parameters) {
        instance.setParameterValue(parameter.Key, parameter.Value);
      }

      return true;
    }

    /// <summary>
    /// fireAndForget decides ownership. When true, a newly created instance is not cached and is
    /// released right after start, so FMOD frees it once it ends. When false, the instance is
    /// cached and kept for StopEvent and IsEventPlaying.
    /// </summary>
    public bool PlayEvent(string evtPath, bool fireAndForget=true, params KeyValuePair<string, float>[] parameters) {
      if (!isFmodWorking) {
        return false;
      }

      EventInstance instance = RetrieveInstance(evtPath, !fireAndForget);

      if (null == instance) {
        return false;
      }

      foreach (KeyValuePair<string, float> parameter in parameters) {
        instance.setParameterValue(parameter.Key, parameter.Value);
      }

      // Rewinds a reused cached instance so each play starts from the beginning.
      instance.setTimelinePosition (0);

      instance.start();

      if (fireAndForget) {
        instance.release();
      } else {
        // Keeps a persistent instance, such as music, from following any game object's position.
        FMODUnity.RuntimeManager.DetachInstanceFromGameObject(instance);
      }

      return true;
    }

    /// <summary>
    /// Without a cached instance, this creates and registers one; that instance has not been
    /// started, so it reports stopped.
    /// </summary>
    public bool IsEventPlaying(string evtPath) {
      if (!isFmodWorking)
        return false;

      EventInstance instance = RetrieveInstance(evtPath);

      if (null == instance)
        return false;

      PLAYBACK_STATE state;
      instance.getPlaybackState (out state);

      return PLAYBACK_STATE.STOPPED != state;
    }

    /// <summary>
    /// Stops the event with fade-out. Without release, the instance stays cached so the path can be
    /// restarted. With release, it is freed and removed from the cache, so the next use creates a
    /// new instance. Returns true when FMOD is off.
    /// </summary>
    public bool StopEvent(string evtPath, bool release=false) {
      if (!isFmodWorking) {
        return true;
      }

      EventInstance instance = RetrieveInstance(evtPath);

      if (null == instance) {
        return false;
      }

      instance.stop(STOP_MODE.ALLOWFADEOUT);

      if (!release) {
        return true;
      }

      instance.release();

      evtInstances.Remove(evtPath);

      return true;
    }

    /// <summary>
    /// Stops the current section's music before starting the new section. For example, going from
    /// Metagame to InGame stops metagame_1 and starts ingame_1 as a kept instance. StopEvent does
    /// not release, so returning to a section reuses its cached instance.
    /// </summary>
    public void PlayMusic(MusicSection section) {
      if (currentMusicSession != MusicSection.None) {
        StopEvent(GetEvtName4Music(currentMusicSession));
      }

      if (section != MusicSection.None) {
        PlayEvent(GetEvtName4Music(section), false);
      }

      currentMusicSession = section;
    }

    /// <summary>
    /// Mutes through FMOD's global event mute rather than the VCAs, so the VCA levels set by
    /// SetVolumes survive a mute.
    /// </summary>
    public void Mute(bool mute) {
      if (!isFmodWorking) {
        return;
      }

      if (IsMutted == mute) {
        return;
      }

      IsMutted = mute;
      FMODUnity.RuntimeManager.MuteAllEvents(mute);
    }

    public string GetEvtName4Music(MusicSection section) {
      switch(section) {
        case MusicSection.None:
          return null;
        case MusicSection.Metagame:
          return EVENT_MUSIC_METAGAME;
        case MusicSection.InGame:
          return EVENT_MUSIC_INGAME;
        case MusicSection.News:
          return null;
      }

      return null;
    }

    /// <summary>
    /// Both settings default to on when no value is stored.
    /// </summary>
    public void UpdateVolumes() {
      bool sfxOn = HOGSettings.GetBool("settings_sfx_on", true);
      bool musicOn = HOGSettings.GetBool("settings_music_on", true);

      SetVolumes(musicOn, sfxOn);
    }

    public void SetVolumes(bool music, bool sfx) {
      if (!isFmodWorking) {
        return;
      }

      // With both off, audio is muted globally and the VCAs keep their values. Otherwise each VCA
      // is set to 1 or 0 and any mute is lifted; for example, music off and sfx on gives music 0,
      // sfx 1, unmuted.
      if (!music && !sfx){
        Mute(true);
      } else{
        SetVcaVolume(VCA_MUSIC, music ? 1f : 0f);
        SetVcaVolume(VCA_SFX, sfx ? 1f : 0f);

        if (IsMutted) {
          Mute(false);
        }
      }
    }

    /// <summary>
    /// Returns 0 when FMOD is off but 1 when the VCA is not found. The value is the VCA's own
    /// volume, not the final mixed one.
    /// </summary>
    public float GetVcaVolume(string vcaName) {
      if (!isFmodWorking) {
        return 0f;
      }

      FMOD.Studio.VCA vca;
      FMODUnity.RuntimeManager.TryGetVCA(vcaName, out vca);
      if (null == vca) {
        return 1f;
      }

      float volume, finalVolume;
      vca.getVolume(out volume,out finalVolume);
      return volume;
    }

    public void SetVcaVolume(string vcaName, float volume) {
      if (!isFmodWorking) {
        return;
      }

      FMOD.Studio.VCA vca;
      FMODUnity.RuntimeManager.TryGetVCA(vcaName, out vca);
      if (null == vca) {
        return;
      }

      float curVol, finalVol;
      vca.getVolume(out curVol, out finalVol);
      // Writes only when the change exceeds MIN_VOLUME_DIFF_THRESHOLD, so an unchanged setting
      // makes no FMOD call.
      if (Math.Abs(curVol - volume) > MIN_VOLUME_DIFF_THRESHOLD) {
        vca.setVolume(volume);
      }
    }

    /// <summary>
    /// Skipped when FMOD is off or isQuitting is set. Otherwise, cached instances are stopped
    /// immediately and released, the cache is cleared, banks recorded here are unloaded, listener 0
    /// is dropped, and Studio unloads all remaining banks.
    /// </summary>
    private void OnDestroy() {
      if (!isFmodWorking) {
        return;
      }

      if (isQuitting) {
        return;
      }

      foreach (KeyValuePair<string, EventInstance> pair in evtInstances) {
        if (pair.Value == null || !pair.Value.isValid()) {
          continue;
        }

        pair.Value.stop(STOP_MODE.IMMEDIATE);
        pair.Value.release();
      }
      evtInstances.Clear();

      // UnloadBank removes the name from banksLoaded, so a copy is walked.
      foreach (string bankName in new List<string>(banksLoaded)) {
        UnloadBank(bankName);
      }
      banksLoaded.Clear();

      FMODUnity.RuntimeManager.HasListener[0] = false;
      FMODUnity.RuntimeManager.StudioSystem.unloadAll();
    }
  }
}
