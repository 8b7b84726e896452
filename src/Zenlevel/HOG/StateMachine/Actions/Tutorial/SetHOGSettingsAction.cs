/*
 * Writes a named boolean setting into HOGSettings when the state is entered, then finishes
 * immediately. The id and value are FSM variables read at that moment.
 */
using Zenlevel.HOG.Settings;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions.Tutorial
{
	[ActionCategory("Deadline - Tutorial")]
    public class SetHOGSettingsAction : FsmStateAction
    {
        public FsmString SettingsId;
        public FsmBool ValueToSet;
        
        public override void OnEnter()
        {
            HOGSettings.SetBool(SettingsId.Value, ValueToSet.Value);
            Finish();
        }
    }
}
