using System.Collections.Generic;

using UnityEngine;


namespace Zenlevel.HOG.Audio
{
    /// <summary>
    /// The entry point by which all levels and challenges can set what music / music session,
    /// bank and events / event emitters to use.
    /// You should drag a copy of the prefab of that AudioSceneConfiguration from
    /// Resources/Prefabs/AudioConfigs to the level specific prefab
    /// If you add one to the _BootstrapLive/_BootstrapPersistent you will break the game logic
    /// as HOGAudioManager will not point to these EventEmitters and EventInstances and parameters.
    /// Only use this to change the music session and loading of event / event emitter banks
    /// </summary>
    public class HOGAudioSceneConfig : MonoBehaviour
    {

        #region Fields

        [SerializeField] 
        private HOGAudioManager.MusicSection music = HOGAudioManager.MusicSection.InGame;

        [SerializeField] 
        private TextAsset ambienceBank;

        private HOGAudioManager.MusicSection lastMusic;

        private string ambientEvtName;

        private bool isQuitting;

        #endregion

        #region Unity lifecycle

        private void Start()
        {
            // Captured before switching so OnDisable can restore it.
            lastMusic = ASingleton<HOGAudioManager>.Instance.CurrentMusicSession;
            ASingleton<HOGAudioManager>.Instance.PlayMusic(music);

            // Without a bank only the music changes, and OnDisable then skips the event and bank.
            if (null == ambienceBank)
            {
                return;
            }
            
            // Drops the first five characters of the bank asset name, so names shorter than five
            // throw here.
            ambientEvtName = "event:/ambience/" + ambienceBank.name.Remove(0, 5);
            ASingleton<HOGAudioManager>.Instance.LoadBank(ambienceBank);
            ASingleton<HOGAudioManager>.Instance.PlayEvent(ambientEvtName);
        }

        private void OnDisable()
        {
            // when ApplicationQuit the game crashes, so nothing is released while quitting
            if (isQuitting)
            {
                return;
            }
            if (null != ambientEvtName)
            {
                // Stopped before its bank is unloaded below.
                ASingleton<HOGAudioManager>.Instance.StopEvent(ambientEvtName, true);
            }
            if (null != ambienceBank)
            {
                ASingleton<HOGAudioManager>.Instance.UnloadBank(ambienceBank.name);
            }
            // Runs even without a bank; if Start never ran, lastMusic is still the enum default.
            ASingleton<HOGAudioManager>.Instance.PlayMusic(lastMusic);
        }

        private void OnApplicationQuit()
        {
            // Unity calls this before OnDisable on quit, so the flag is set in time.
            isQuitting = true;
        }

        #endregion

    }
}
