/*
 * Toggles this object's MeshRenderer and Animation together with each PhoneRingSignal value: true
 * shows the mesh and enables the pulse, false hides the mesh and disables the pulse. It listens
 * from Awake until OnDestroy, and both components are looked up on this same GameObject.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

public class CellphoneRingingComponent : MonoBehaviour
{
    MeshRenderer    meshRenderer;
    Animation       pulseAnimation;

    void Awake()
    {
        Signals.Get<PhoneRingSignal>().AddListener(OnPhoneRing);
        meshRenderer = GetComponent<MeshRenderer>();
        pulseAnimation = GetComponent<Animation>();
    }
    void OnDestroy()
    {
        Signals.Get<PhoneRingSignal>().RemoveListener(OnPhoneRing);
        meshRenderer = null;
        pulseAnimation = null;
    }
    void OnPhoneRing(bool phoneIsRinging)
    {
        meshRenderer.enabled = phoneIsRinging;
        pulseAnimation.enabled = phoneIsRinging;
    }
}
