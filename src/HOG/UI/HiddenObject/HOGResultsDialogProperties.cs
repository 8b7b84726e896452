/*
 * Serializable dialog properties that carry one GameSessionInfo and pass false to the
 * DialogProperties base constructor.
 */
using System;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.UI;

namespace HOG.UI.HiddenObject
{
    [Serializable]
    public class HOGResultsDialogProperties : DialogProperties
    {
        public GameSessionInfo GameSessionInfo;

        public HOGResultsDialogProperties()
            : base(false)
        {
        }
    }
}
