/*
 * Builds a list of name/value pairs from two parallel PlayMaker arrays and hands them, with
 * SoundId, to the HOG audio manager's SetEventParameters in one call, then finishes.
 */
using System.Collections.Generic;
using Zenlevel.HOG.Audio;
using HutongGames.PlayMaker;

namespace Zenlevel.HOG.StateMachine.Actions
{
    /// <summary>
    /// Sets parameters on a playmaker controlled sound
    /// </summary>
    [ActionCategory("Deadline")]
    public class SetSoundParameterAction : FsmStateAction
    {
        public FsmString SoundId;
        [ArrayEditor(VariableType.String)]
        public FsmArray parameterKeys;
        [ArrayEditor(VariableType.Float)]
        public FsmArray parameterValues;

        /// <summary>
        /// Code that runs on entering the state.
        /// </summary>
        public override void OnEnter()
        {
            List<KeyValuePair<string, float>> parameters = new List<KeyValuePair<string, float>>();

            // Entries are paired by index and the loop length comes from parameterKeys, so
            // parameterValues needs at least as many floats. For example, keys [a, b] with values
            // [0.5, 1] give (a, 0.5) and (b, 1).
            for (int i = 0; i < parameterKeys.Length; i++)
            {
                parameters.Add(new KeyValuePair<string, float>(parameterKeys.stringValues[i], parameterValues.floatValues[i]));
            }

            HOGAudioManager.Instance.SetEventParameters(SoundId.Value, parameters.ToArray());

            Finish();
        }
    }
}
