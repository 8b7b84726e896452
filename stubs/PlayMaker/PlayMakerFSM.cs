// Stand-in for PlayMaker's PlayMakerFSM: the component that runs its Fsm from Start (again on each enable) and stops it when disabled.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] private Fsm fsm = new Fsm();

    public Fsm Fsm { get { return fsm; } }
    public FsmState[] FsmStates { get { return fsm.States; } }
    public FsmTransition[] FsmGlobalTransitions { get { return fsm.GlobalTransitions; } }

    public void SendEvent(string eventName)
    {
        fsm.Event(new FsmEvent(eventName));
    }

    private void Start()
    {
        fsm.Start(gameObject);
    }

    private void OnEnable()
    {
        if (started) fsm.Start(gameObject);
    }

    private void OnDisable()
    {
        fsm.Stop();
    }

    private void Update()
    {
        fsm.Update();
    }
}
