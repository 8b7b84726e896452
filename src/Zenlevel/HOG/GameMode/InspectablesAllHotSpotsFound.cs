/*
 * Parameterless signal type that adds no members of its own to ASignal.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameMode
{
    public class InspectablesAllHotSpotsFound : ASignal
    { }
}
