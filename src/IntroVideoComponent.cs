/*
 * Plays an intro video from streaming assets when PlayIntroVideoSignal carries true. The video's
 * end, a false signal or a second SkipVideo call runs one end sequence: the camera overlay fades
 * out, RevealSplashLoadingSignal is dispatched and audio mute is set from the music setting. The
 * signal listener lives from Awake to OnDestroy.
 */
using System.Collections;
using Zenlevel.HOG.Audio;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Settings;
using Zenlevel.HOG.UI.Loading;
using UnityEngine;
using UnityEngine.Video;

public class PlayIntroVideoSignal : ASignal<bool> { }

[RequireComponent(typeof(VideoPlayer))]
public class IntroVideoComponent : MonoBehaviour
{
    private bool videoSkipped;
    private VideoPlayer videoPlayer;

    private void Awake()
    {
        Signals.Get<PlayIntroVideoSignal>().AddListener(OnPlayIntroVideo);

        videoPlayer = GetComponent<VideoPlayer>();
        videoPlayer.url = "file://" + Application.streamingAssetsPath + "/brc_intro.mp4";

        videoPlayer.loopPointReached += OnVideoEnded;
    }

    private void Start()
    {
        transform.SetAsLastSibling();
    }

    private void OnDestroy()
    {
        Signals.Get<PlayIntroVideoSignal>().RemoveListener(OnPlayIntroVideo);
    }

    private void OnPlayIntroVideo(bool shouldPlay)
    {
        if (shouldPlay)
        {
            videoPlayer.Play();
        }
        else
        {
            OnVideoEnded(videoPlayer);
            Destroy(gameObject);
        }
    }

    private void OnVideoEnded(VideoPlayer source)
    {
        StartCoroutine(FadeVideoRoutine());

        Signals.Get<RevealSplashLoadingSignal>().Dispatch();

        // Mutes only when the stored music setting is off; a missing setting counts as on.
        HOGAudioManager.Instance.Mute(!HOGSettings.GetBool("settings_music_on", true));
    }

    private IEnumerator FadeVideoRoutine()
    {
        float timer = 0f;

        // Alpha falls by one per unscaled second, e.g. 0.5 after half a second, so the loop ends
        // near 0.9 s; then alpha is forced to 0 and the object is destroyed.
        while (videoPlayer.targetCameraAlpha > 0.1f)
        {
            timer += Time.unscaledDeltaTime;
            videoPlayer.targetCameraAlpha = 1f - timer / 1f;
            yield return null;
        }

        videoPlayer.targetCameraAlpha = 0f;

        Destroy(videoPlayer.gameObject);
    }

    public void SkipVideo()
    {
        // The first call only records the request; later calls stop playback and run the end
        // sequence.
        if(!videoSkipped)
        {
            videoSkipped = true;
            return;
        }

        if (videoPlayer != null)
        {
            videoPlayer.Stop();
        }

        OnVideoEnded(videoPlayer);
    }
}
