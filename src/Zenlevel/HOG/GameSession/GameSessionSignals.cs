/*
 * Declares the session signal types, whose generic arguments are their payloads:
 * EndGameSessionSignal carries success and skip-results flags, and the two animation signals carry
 * the id added to or removed from the controller's pending set.
 */
using Zenlevel.HOG.Messaging;

namespace Zenlevel.HOG.GameSession
{
    public class StartGameSessionSignal : ASignal<GameSessionVO> { }
    public class RestartGameSessionSignal : ASignal {}
    public class EndGameSessionSignal : ASignal<bool, bool> { }
    public class GameSessionEndedSignal : ASignal<bool> { }
    public class LoadSessionAssetsSignal : ASignal { }
    public class GameSessionAssetsLoadedSignal : ASignal { }
    public class ReturnToMainMenuSignal : ASignal { }
    public class SessionAnimationRegisterSignal : ASignal<string> { }
    public class SessionAnimationUnregisterSignal : ASignal<string> { }
}
