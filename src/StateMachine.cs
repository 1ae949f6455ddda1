/*
 * Runs a finite state machine over named State objects. AddState registers states and Start picks
 * the current one. Test evaluates a trigger's guard, and Trigger runs the transition's action and
 * then moves to its target. Trigger never consults the guard, so callers wanting guarded moves
 * call Test first. Start or setStateByName must set a current state before Trigger or Test,
 * because both dereference it.
 */
using System;
using System.Collections.Generic;

namespace StateMachine
{
    public interface ITransitionAction
    {
        void Execute(string currentStateName);
    }
    public interface IConditionAction
    {
        bool Test(string currentStateName);
    }
    public delegate void StateTransitionActionDelegate(string currentStateName);
    public delegate Boolean StateTransitionConditionActionDelegate(string currentStateName);

    public class FiniteStateMachine
    {
        private State m_currentState;
        private Dictionary<string, State> m_states = new Dictionary<string, State>();
        public event EventHandler FinalStateReached;
        public void Start(string initialStateName)
        {
            m_currentState = m_states[initialStateName];
        }
        public State AddState(string name)
        {
            // A repeated name returns the existing State, so its transitions are kept and both
            // callers share one object.
            if (m_states.ContainsKey(name)) return m_states[name];
            else
            {
                State state = new State(name);
                m_states.Add(name, state);
                return state;
            }
        }
        public State this[string stateName]
        {
            get {
                return m_states[stateName];
            }
        }
        public void Trigger(string triggerName)
        {
            State.Transition transition = m_currentState[triggerName];
            // Throws KeyNotFoundException if the target state was never added, before the action
            // runs.
            State nextState = m_states[transition.NextStateName];
            transition.Execute(m_currentState.Name);
            m_currentState = nextState;
            // The final state is whichever name comes last in stateNames' key order. The event
            // fires after the switch and on every arrival, so handlers already see the new
            // CurrentState.
            if (m_currentState.Name == stateNames()[stateNames().Length - 1])
            {
                if (FinalStateReached != null)
                {
                    FinalStateReached(this, new EventArgs());
                }
            }

           
        }
        public bool Test(string triggerName)
        {
            State.TransitionCondition condition= m_currentState.getCondition(triggerName);
            if (condition == null)
            {
                // A trigger without a guard counts as allowed, including one this state does not
                // define at all.
                return true;
            }
            return condition.Test(m_currentState.Name);
        }
        public State CurrentState
        {
            get { return m_currentState; }
        }
        public void setStateByName(string stateName)
        {
            // An unknown name leaves the current state unchanged, whereas Start throws.
            foreach (KeyValuePair<string, State> state in m_states)
            {
                if (state.Key == stateName)
                {
                    m_currentState = state.Value;
                }
            }
        }
        public string[] stateNames() {
            string[] stateNames = new string[m_states.Keys.Count];
            m_states.Keys.CopyTo(stateNames,0);
            return stateNames;
        }
    }
}
