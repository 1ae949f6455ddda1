/*
 * xUnit tests that set out the machine's contract. They check that states are created or reused by
 * name and that transitions can be added in four forms. They check that Start sets the first state
 * and that Trigger runs the action with the old state name before moving. They also check that
 * failed triggers leave the state unchanged, that guards are asked only through Test, that the
 * final event fires on each arrival at the last added state, and that state and trigger names can
 * be listed.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace StateMachine.Tests
{
    public class FiniteStateMachineTests
    {
        /// <summary>
        /// Writes an "objects:" entry to the shared log, so the log shows that the object form of
        /// Add fired.
        /// </summary>
        private class RecordingAction : ITransitionAction
        {
            private List<string> m_log;
            public RecordingAction(List<string> log)
            {
                m_log = log;
            }
            public void Execute(string currentStateName)
            {
                m_log.Add("objects:" + currentStateName);
            }
        }
        /// <summary>
        /// Acts as a guard whose answer is just the public Open field, whatever the state name.
        /// </summary>
        private class FixedCondition : IConditionAction
        {
            public bool Open;
            public bool Test(string currentStateName)
            {
                return Open;
            }
        }

        [Fact]
        public void BuildsStatesAndFiresTransitionsAddedInAllFourForms()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            List<string> log = new List<string>();
            State a = machine.AddState("A");
            // Adding a name that already exists gives back the same State instead of creating a
            // second one.
            Assert.Same(a, machine.AddState("A"));
            Assert.Same(a, machine["A"]);
            a.Add("plain", "B");
            machine.AddState("B").Add("delegate", "C", s => log.Add("delegate:" + s));
            machine.AddState("C").Add("guarded", "D", s => log.Add("guarded:" + s), s => false);
            machine.AddState("D").Add("objects", "A", new RecordingAction(log), new FixedCondition { Open = true });
            machine.Start("A");

            machine.Trigger("plain");
            Assert.Equal("B", machine.CurrentState.Name);
            machine.Trigger("delegate");
            Assert.False(machine.Test("guarded"));
            // The guard said false just above, yet the log below expects "guarded:C", so Trigger
            // itself does not check the guard.
            machine.Trigger("guarded");
            Assert.True(machine.Test("objects"));
            machine.Trigger("objects");

            Assert.Equal("A", machine.CurrentState.Name);
            // The plain transition adds nothing to the log because it has no action.
            Assert.Equal(new[] { "delegate:B", "guarded:C", "objects:D" }, log);
        }

        [Fact]
        public void StartsAtANamedStateAndThrowsForAnUnknownOne()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            machine.AddState("A");
            machine.AddState("B");

            machine.Start("B");

            Assert.Equal("B", machine.CurrentState.Name);
            Assert.Throws<KeyNotFoundException>(() => machine.Start("Z"));
        }

        [Fact]
        public void TriggerRunsTheActionWithTheOldNameAndRaisesFinalOnEveryArrivalAtTheLastAddedState()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            List<string> seen = new List<string>();
            int finals = 0;
            machine.FinalStateReached += (sender, e) => finals++;
            // The action reads the machine's current state, and the expected "A->A" shows that the
            // action runs before the move to B.
            machine.AddState("A").Add("go", "B", s => seen.Add(s + "->" + machine.CurrentState.Name));
            machine.AddState("B").Add("end", "C");
            machine.AddState("C").Add("back", "B");
            machine.Start("A");

            machine.Trigger("go");
            Assert.Equal(new[] { "A->A" }, seen);
            Assert.Equal("B", machine.CurrentState.Name);
            Assert.Equal(0, finals);
            machine.Trigger("end");
            Assert.Equal(1, finals);
            // Going back to B is not a final arrival, but reaching C again is, which makes the
            // count two.
            machine.Trigger("back");
            Assert.Equal(1, finals);
            machine.Trigger("end");
            Assert.Equal(2, finals);
        }

        [Fact]
        public void TriggerErrorsLeaveTheCurrentStateAsItWas()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            bool actionRan = false;
            machine.AddState("A").Add("lost", "Nowhere", s => actionRan = true);
            machine.Start("A");

            Assert.Throws<KeyNotFoundException>(() => machine.Trigger("missing"));
            Assert.Equal("A", machine.CurrentState.Name);
            Assert.False(actionRan);

            // The target "Nowhere" was never added, so Trigger throws without running the action
            // and without changing the state.
            Assert.Throws<KeyNotFoundException>(() => machine.Trigger("lost"));
            Assert.False(actionRan);
            Assert.Equal("A", machine.CurrentState.Name);
        }

        [Fact]
        public void RepeatedTriggerNameOnOneStateThrows()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            State a = machine.AddState("A");
            a.Add("go", "A");

            // A second transition with the same trigger name on one state is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => a.Add("go", "A"));
        }

        [Fact]
        public void TestAsksTheGuardWithTheCurrentStateAndIsTrueWithoutOne()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            bool open = false;
            string asked = null;
            State a = machine.AddState("A");
            a.Add("guarded", "A", s => { }, s => { asked = s; return open; });
            a.Add("free", "A");
            machine.Start("A");

            Assert.False(machine.Test("guarded"));
            // The guard receives the current state's name.
            Assert.Equal("A", asked);
            open = true;
            Assert.True(machine.Test("guarded"));
            Assert.True(machine.Test("free"));
            // A trigger the state does not have still tests true.
            Assert.True(machine.Test("missing"));
        }

        [Fact]
        public void SetStateByNameJumpsAndIgnoresAnUnknownName()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            machine.AddState("A");
            machine.AddState("B");
            machine.Start("A");

            machine.setStateByName("B");
            Assert.Equal("B", machine.CurrentState.Name);
            // Unlike Start, an unknown name here throws nothing and leaves the state as it was.
            machine.setStateByName("Z");
            Assert.Equal("B", machine.CurrentState.Name);
        }

        [Fact]
        public void ListsStateNamesAndTriggerNames()
        {
            FiniteStateMachine machine = new FiniteStateMachine();
            State a = machine.AddState("A");
            machine.AddState("B");
            a.Add("go", "B");
            a.Add("stay", "A");

            Assert.Equal(new[] { "A", "B" }, machine.stateNames());
            string[] triggers = a.transitionNames();
            // The trigger names are sorted before comparing because the test does not rely on
            // their order, while state names are expected in the order they were added.
            Array.Sort(triggers);
            Assert.Equal(new[] { "go", "stay" }, triggers);
        }
    }
}
