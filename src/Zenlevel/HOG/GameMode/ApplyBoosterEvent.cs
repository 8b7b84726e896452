/*
 * Signal carrying a Booster; ScoreManager dispatches it for each session booster it applies.
 */
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Inventory.Items;
using UnityEngine;

namespace Zenlevel.HOG.GameMode
{
    public class ApplyBoosterEvent : ASignal<Booster>
    { }
}
