/*
 * Plays three outro audio events by name through the shared HOGAudioManager instance; Stinger1
 * first stops the event for the current music session, so the music cuts before the first stinger.
 */
using UnityEngine;
using Zenlevel.HOG;
using Zenlevel.HOG.Audio;

public class OutroAudioController : MonoBehaviour
{



    public string StingerEvent1;
    public string PhoneEvent;
    public string StingerEvent2;

    public void Stinger1()
    {
        var hog = ASingleton<HOGAudioManager>.Instance;
        hog.StopEvent(hog.GetEvtName4Music(hog.CurrentMusicSession));
        ASingleton<HOGAudioManager>.Instance.PlayEvent(StingerEvent1);   
    }

    public void Cellphone()
    {
        ASingleton<HOGAudioManager>.Instance.PlayEvent(PhoneEvent);
    }

    public void Stinger2()
    {
        ASingleton<HOGAudioManager>.Instance.PlayEvent(StingerEvent2);
    }
}
