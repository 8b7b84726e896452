/*
 * Inspects PlayMaker state machines and builds a readable warning report for each one. AnalyseFSM
 * first walks every state's actions through AnalyseAction, which currently checks only
 * StartGameModeAction for an inspectable prefab link on a non-Inspectable mode. While doing so it
 * collects transition targets into lastTargetStateCache. It then adds global transition targets
 * and the start state to that set. Any state not in the set is reported as a possible orphan, and
 * a reached state with a transition to itself is reported as a self-cycle. GetAllFsmsInScene
 * supplies the machines to analyse.
 */
using System.Linq;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.StateMachine.Actions;
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections.Generic;

public class StateMachineSanityCheck : MonoBehaviour
{
    public bool Verbose;
    public List<PlayMakerFSM> FSMsWithWarnings;

    /// <summary>
    /// Names of states some transition leads to, plus global transition targets and the start
    /// state; rebuilt on each AnalyseFSM call and emptied at its end, so it holds data only during
    /// a call.
    /// </summary>
    private HashSet<string> lastTargetStateCache;
    
    public List<PlayMakerFSM> GetAllFsmsInScene()
    {
        // Unity's FindObjectsOfType without arguments returns only active, loaded objects, so
        // machines on inactive GameObjects are not listed.
        return new List<PlayMakerFSM>(FindObjectsOfType<PlayMakerFSM>());
    }

    /// <summary>
    /// Returns true if any action, orphan or self-cycle warning was written; analysis always starts
    /// with the "[FSM: name]" header even when there is nothing to report.
    /// </summary>
    public bool AnalyseFSM(PlayMakerFSM fsm, out string analysis)
    {
        // A fresh set per call keeps state names from a previously analysed machine from marking
        // this machine's states as reachable.
        lastTargetStateCache = new HashSet<string>();
        bool hasWarning = false;
        analysis = "[FSM: " + fsm.name + "]\n";
        string actionAnalysis = string.Empty;
        for (int i = 0; i < fsm.FsmStates.Length; i++)
        {
            string stateAnalysis = "At state " + fsm.FsmStates[i].Name + ": \n";
            for (int z = 0; z < fsm.FsmStates[i].Actions.Length; z++)
            {
                CacheStateTransitionTargets(fsm.FsmStates[i]);
                actionAnalysis += AnalyseAction(fsm.FsmStates[i].Actions[z]);
            }

            // The "At state" header is appended only when at least one action produced text, and
            // actionAnalysis is reset afterwards so the next state's warnings start empty.
            if (!string.IsNullOrEmpty(actionAnalysis))
            {
                analysis += stateAnalysis + actionAnalysis;
                hasWarning = true;
                actionAnalysis = string.Empty;
            }                
        }

        // "Actions OK!" covers only the action checks; orphan and self-cycle lines may still
        // follow it.
        if (!hasWarning)
        {
            analysis += "Actions OK! ";
        }

        // Global transitions and the start state count as ways in, so states reached only by them
        // are not flagged as orphans.
        for (int i = 0; i < fsm.FsmGlobalTransitions.Length; i++)
        {
            lastTargetStateCache.Add(fsm.FsmGlobalTransitions[i].ToState);
        }

        lastTargetStateCache.Add(fsm.Fsm.StartState);

        for (int i = 0; i < fsm.FsmStates.Length; i++)
        {
            // Example: start state A has a transition to B, and C is targeted by nothing; A and B
            // are in the set, so only C is reported.
            if (!lastTargetStateCache.Contains(fsm.FsmStates[i].Name))
            {
                analysis += "- Possible orphan state: " + fsm.FsmStates[i].Name + "\n";
                hasWarning = true;
            }
            else
            {
                // Each transition that targets its own state adds a line, so a state with two
                // self-transitions is reported twice; orphan states skip this check.
                for (int z = 0; z < fsm.FsmStates[i].Transitions.Length; z++)
                {
                    if (string.Equals(fsm.FsmStates[i].Transitions[z].ToState, fsm.FsmStates[i].Name))
                    {
                        analysis += "- Possible self-cycle state: " + fsm.FsmStates[i].Name + "\n";
                        hasWarning = true;
                    }
                }
            }
        }

        lastTargetStateCache.Clear();

        return hasWarning;
    }

    private void CacheStateTransitionTargets(FsmState fsmState)
    {
        for (int i = 0; i < fsmState.Transitions.Length; i++)
        {
            lastTargetStateCache.Add(fsmState.Transitions[i].ToState);
        }
    }

    /// <summary>
    /// The "as" cast yields null for any other action type, which AnalyseStartGameModeAction treats
    /// as nothing to report; further checks would be concatenated here.
    /// </summary>
    private string AnalyseAction(FsmStateAction fsmStateAction)
    {
        string analysis = string.Empty;

        analysis += AnalyseStartGameModeAction(fsmStateAction as StartGameModeAction);

        return analysis;
    }

    private string AnalyseStartGameModeAction(StartGameModeAction action, bool fix = false)
    {
        string analysis = string.Empty;

        // Warns only when the action starts a mode other than Inspectable yet still has an
        // InspectablePrefab assigned; the message names the mode and the prefab.
        if (action != null && action.GameMode != GameModeType.Inspectable 
            && action.InspectablePrefab != null)
        {
            string thisShouldBeEmpty = action.InspectablePrefab.name;
            if (fix)
            {
                action.InspectablePrefab = null;
                thisShouldBeEmpty += ". Fixing.";
            }
            analysis += string.Format("StartGameModeAction is of type {0} but has prefab link for inspectable {1}\n", action.GameMode, thisShouldBeEmpty);
        }

        return analysis;
    }
}
