/*
 * Signal carrying a Vector3; ScoreManager treats it as a wrong tap and resets the combo.
 */
using UnityEngine;
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class NothingTappedSignal : ASignal<Vector3>
    {

    }
}
