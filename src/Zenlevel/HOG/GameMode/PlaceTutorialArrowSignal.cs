/*
 * Signal whose dispatch carries a TutorialArrowVO; it declares no members itself.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.UI.Tutorial;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class PlaceTutorialArrowSignal : ASignal<TutorialArrowVO>
    { }
}
