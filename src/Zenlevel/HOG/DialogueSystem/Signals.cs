/*
 * Declares the message types that narrative actions and UI send to each other through
 * Signals.Get<T>(). Each type is an empty subclass of ASignal, and its generic arguments give the
 * payload types that Dispatch takes. Most requests come with a matching completion signal that a
 * waiting action listens for before it finishes.
 */
using Zenlevel.HOG.Messaging;
using UnityEngine;

namespace Zenlevel.HOG.DialogueSystem
{
    #region Actions

    public class StartDialogueSignal : ASignal { }

    /// <summary>
    /// Carries the GameObject name of the FSM that started the narrative.
    /// </summary>
    public class StartNarrativeFSMSignal : ASignal<string> { }

    public class EndDialogueSignal : ASignal { }
    public class DialoguePanelClosedSignal : ASignal { }

    public class ShowDialogueBoxSignal : ASignal<DialogueBoxVO> { }
    /// <summary>
    /// The bool has the same shape as PhoneChatLineFinishedSignal, whose handlers name it skip.
    /// </summary>
    public class DialogueLineFinishedSignal : ASignal<bool> { }

    /// <summary>
    /// The payload is the character, whether it goes in the right box, and whether it animates in.
    /// </summary>
    public class SetCharacterInDialogueSignal : ASignal<DialogueCharacterConfiguration, bool, bool> { }

    /// <summary>
    /// The payload is a transition asset followed by two flags.
    /// </summary>
    public class CharacterTransitionSignal : ASignal<ACharacterTransition, bool, bool> { }
    public class CharacterTransitionFinishedSignal : ASignal { }

    /// <summary>
    /// The payload is the background sprite, the blur level and the colour-correction setting.
    /// </summary>
    public class ChangeDialogueBackgroundSignal : ASignal<Sprite, int, ColorCorrectionCurvesRGB> { }

    public class ShowPhoneChatBoxSignal : ASignal<DialogueBoxVO> { }
    public class PhoneChatLineFinishedSignal : ASignal<bool> { }

    /// <summary>
    /// The payload is the SMS character and whether to start the call.
    /// </summary>
    public class StartPhoneChatSignal : ASignal<SMSCharacterConfiguration, bool> { }

    public class PhoneCallAcceptedSignal : ASignal { }

    public class EndPhoneChatSignal : ASignal { }
    public class PhoneChatClosedSignal : ASignal { }

    public class SetPhoneOnlineStatusSignal : ASignal<Color> { }

    public class DisplayContentActionSignal : ASignal<DialogueContentVO> { }

    public class HideContentActionSignal : ASignal<DialogueContentVO> { }

    public class DisplaySMSNotificationSignal : ASignal<SMSCharacterConfiguration, bool, bool> { }

    public class HideSMSNotificationSignal : ASignal { }

    /// <summary>
    /// The payload type is declared in the Actions namespace.
    /// </summary>
    public class DisplayDialogueTimeCardSignal : ASignal<Actions.DialogueTimeCardVO> { }

    public class DialogueTimeCardFinishedSignal : ASignal { }

    public class SetSMSBackgroundActionSignal : ASignal<Sprite> { }

    public class SetSMSExpressionActionSignal : ASignal<string> { }

    #endregion
}
