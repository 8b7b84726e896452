/*
 * Signal types for camera-mode events; all carry no data except CameraHintShowSignal, which
 * carries a HiddenObject and a Sprite. CameraGameMode dispatches the opened, closed and
 * UV-hint-available signals and listens for CameraUVHintSignal.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class CameraOpenedSingal : ASignal
    {
    }

    public class CameraClosedSignal : ASignal
    {
    }

    public class CameraButtonPressedSignal : ASignal
    {
    }

    public class CameraHideButtonsSignal : ASignal
    {
    }

    public class CameraUnhideButtonsSignal : ASignal
    {
    }

    public class CameraHintShowSignal : ASignal<HiddenObject, Sprite>
    {
    }

    public class CameraPhotoCluePanelClosedSignal : ASignal
    {
    }

    public class CameraUVHintSignal : ASignal
    {
    }

    public class InspectableHintSignal : ASignal
    {
    }

    public class CameraUVHintAvailableSignal : ASignal
    {
    }
}
