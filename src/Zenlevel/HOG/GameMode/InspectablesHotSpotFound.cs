/*
 * Signal carrying an InspectablesGameModeData and an InspectableHotSpot, with no members of its
 * own.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class InspectablesHotSpotFound : ASignal<InspectablesGameModeData, InspectableHotSpot>
    {

    }
}
