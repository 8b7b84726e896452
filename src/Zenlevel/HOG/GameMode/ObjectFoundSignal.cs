/*
 * Signal carrying the found HiddenObject; ScoreManager scores it and raises the combo.
 */
using Zenlevel.HOG.Messaging;


namespace Zenlevel.HOG.GameMode
{
    public class ObjectFoundSignal : ASignal<HiddenObject> // hiddenObject
    {

    }
}
