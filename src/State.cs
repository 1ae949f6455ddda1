/*
 * Holds one named state and its outgoing transitions, keyed by trigger name. Every Add overload
 * funnels into the interface-based Add, and private adapter classes wrap delegates as
 * ITransitionAction and IConditionAction. Transitions and guard conditions live in two
 * dictionaries that share trigger keys, and a trigger may have a transition without a guard. The
 * machine reads them through the internal indexer and getCondition.
 */
using System;
using System.Collections.Generic;

namespace StateMachine
{
    public class State
    {
		private string m_name;
		/// <summary>
		/// Copies the trigger keys into a fresh array in the dictionary's enumeration order. A
		/// state with no transitions yields an empty array.
		/// </summary>
		public string[] transitionNames() {
			string[] names = new string[m_transitions.Count];
			m_transitions.Keys.CopyTo(names,0);
			return names;
		}
        /// <summary>
        /// Trigger names are unique keys, so adding the same trigger twice to one state throws from
        /// Dictionary.Add.
        /// </summary>
        private Dictionary<string, Transition> m_transitions = new Dictionary<string, Transition>();
        private Dictionary<string, TransitionCondition> m_conditiontests = new Dictionary<string, TransitionCondition>();
        /// <summary>
        /// Internal, so states come from FiniteStateMachine.AddState, which registers each one
        /// under this same name.
        /// </summary>
        internal State(string name)
        {
            m_name = name;
        }
        public string Name
        {
            get
            {
                return m_name;
            }
        }
        #region Transition action and condition delegate methods
        /// <summary>
        /// Lets the delegate-based Add overloads share the interface-based storage, and likewise
        /// for the condition adapter below.
        /// </summary>
        private class DelegateTransitionAction : ITransitionAction
        {
            private StateTransitionActionDelegate m_transitionAction;
            public DelegateTransitionAction(StateTransitionActionDelegate transitionAction)
            {
                m_transitionAction = transitionAction;
            }

            public void Execute(string currentStateName)
            {
                m_transitionAction(currentStateName);
            }
        }
        private class DelegateTransitionConditionAction : IConditionAction
        {
            private StateTransitionConditionActionDelegate m_transitionActionConditionTest;
            public DelegateTransitionConditionAction(StateTransitionConditionActionDelegate transitionActionCondition)
            {
                m_transitionActionConditionTest = transitionActionCondition;
            }

            public bool Test(string currentStateName)
            {
                return m_transitionActionConditionTest(currentStateName);
            }
        }
        #endregion
        /// <summary>
        /// The transition is stored first, so a duplicate trigger throws before any condition is
        /// added. For example, Add("go", "B", a, c) creates "go" entries in both dictionaries,
        /// while a null c creates only the transition.
        /// </summary>
        public void Add(string triggerName, string nextStateName, ITransitionAction transitionAction, IConditionAction conditiontest)
        {
            Transition transition = new Transition(nextStateName, transitionAction);
            m_transitions.Add(triggerName, transition);
            if (conditiontest != null)
            {
                TransitionCondition tcond = new TransitionCondition(nextStateName, conditiontest);
                m_conditiontests.Add(triggerName, tcond);
            }
        }
        public void Add(string triggerName, string nextStateName, StateTransitionActionDelegate transitionAction)
        {
            Add(triggerName, nextStateName, new DelegateTransitionAction(transitionAction), null);
        }
        /// <summary>
        /// A null conditiontest adds no condition entry, so Test reports the trigger as unguarded.
        /// </summary>
        public void Add(string triggerName, string nextStateName, StateTransitionActionDelegate transitionAction, StateTransitionConditionActionDelegate conditiontest)
        {
            Add(triggerName, nextStateName, new DelegateTransitionAction(transitionAction), conditiontest == null ? null : new DelegateTransitionConditionAction(conditiontest));
        }
        public void Add(string triggerName, string nextStateName)
        {
            // Supplies a no-op delegate, so executing this transition does nothing but still
            // succeeds.
            Add(triggerName, nextStateName, new DelegateTransitionAction(delegate(string d) { }), null);
        }
        #region internal classes, delegates and fields
        /// <summary>
        /// Throws KeyNotFoundException for a trigger this state lacks, so
        /// FiniteStateMachine.Trigger fails before running any action or changing state.
        /// </summary>
        internal Transition this[string triggername]
        {
            get
            {
                return m_transitions[triggername];
                
            }
        }
        /// <summary>
        /// Stores only the target's name, not the State itself. The machine resolves the name when
        /// the trigger fires, so the target state may be added after this transition.
        /// </summary>
        internal class Transition
        {
            private ITransitionAction action;
            private string nextStateName;
            public Transition(string nextStateName, ITransitionAction action)
            {
                this.action = action;
                this.nextStateName = nextStateName;
            }
            public void Execute(string currentStateName)
            { 
                this.action.Execute(currentStateName);
            }
            public string NextStateName
            {
                get {
                    return nextStateName;
                }
            }
        }
        internal class TransitionCondition
        {
            private IConditionAction action;
            private string nextStateName;
            public TransitionCondition(string nextStateName, IConditionAction action)
            {
                this.action = action;
                this.nextStateName = nextStateName;
             }
            public bool Test(string currentStateName) { return action.Test(currentStateName); }
            public string NextStateName { get {return nextStateName; } }

        }
        #endregion
        #region external interface
        /// <summary>
        /// Returns null instead of throwing when the trigger has no guard, which
        /// FiniteStateMachine.Test treats as allowed.
        /// </summary>
        internal TransitionCondition getCondition(string triggerName)
        {
            if (m_conditiontests.ContainsKey(triggerName))
            {
                return m_conditiontests[triggerName];
            }
            else return null;
        }
        #endregion
    }

}
