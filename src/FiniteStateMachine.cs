/*
 * A finite state machine over one owner. States are registered once, bound to the
 * owner and keyed by their StateID in registration order (callers walk Keys from last to first as
 * priority). ChangeState leaves the current state and enters the new one; Update runs the current
 * state's Execute. CurrentState is null until the first ChangeState.
 */
using System.Collections.Generic;

public class FiniteStateMachine<TEntity, TState>
{
    private readonly TEntity _owner;
    private readonly Dictionary<TState, FSMState<TEntity, TState>> _states = new Dictionary<TState, FSMState<TEntity, TState>>();

    public List<TState> Keys { get; } = new List<TState>();

    public FSMState<TEntity, TState> CurrentState { get; private set; }

    public int Length => Keys.Count;

    public FSMState<TEntity, TState> this[TState stateID] => _states[stateID];

    public FiniteStateMachine(TEntity owner)
    {
        _owner = owner;
    }

    public void RegisterState(FSMState<TEntity, TState> state)
    {
        state.RegisterState(_owner);
        if (!_states.ContainsKey(state.StateID))
        {
            Keys.Add(state.StateID);
        }
        _states[state.StateID] = state;
    }

    public TState GetCurrentState()
    {
        return CurrentState != null ? CurrentState.StateID : default(TState);
    }

    public void ChangeState(TState stateID)
    {
        FSMState<TEntity, TState> next = _states[stateID];
        if (CurrentState != null)
        {
            CurrentState.Exit();
        }
        CurrentState = next;
        next.Enter();
    }

    public void Update()
    {
        if (CurrentState != null)
        {
            CurrentState.Execute();
        }
    }
}
