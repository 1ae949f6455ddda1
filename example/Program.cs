/*
 * Runs a small order workflow from the command line, with three states: New, Paid and Shipped.
 * Each argument is treated as a trigger. The code first checks the trigger's guard with Test and
 * then fires it with Trigger. An unknown trigger is reported by catching the KeyNotFoundException
 * that Trigger throws.
 */
using System;
using System.Collections.Generic;
using StateMachine;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            bool packed = false;
            FiniteStateMachine machine = new FiniteStateMachine();
            machine.AddState("New").Add("pay", "Paid", from => Console.WriteLine("  action: payment taken in " + from));
            State paid = machine.AddState("Paid");
            // Pack loops back to Paid and sets the shared packed flag, which the ship guard on the
            // next line reads, so ship is refused until pack has run once.
            paid.Add("pack", "Paid", from => { packed = true; Console.WriteLine("  action: parcel packed in " + from); });
            paid.Add("ship", "Shipped", from => Console.WriteLine("  action: parcel sent from " + from), from => packed);
            machine.AddState("Shipped");
            machine.FinalStateReached += (sender, e) => Console.WriteLine("  final state reached");
            machine.Start("New");
            Console.WriteLine("states: " + string.Join(", ", machine.stateNames()));
            Console.WriteLine("start: " + machine.CurrentState.Name);
            // For the arguments "pay ship pack ship", the output shows Paid, then a refusal, then
            // Paid again, then Shipped with the final message.
            foreach (string trigger in args)
            {
                Console.WriteLine("> " + trigger);
                // Test is expected to answer true for a trigger the state lacks, so unknown names
                // get past this check and reach the catch below.
                if (!machine.Test(trigger))
                {
                    Console.WriteLine("  refused by its guard in " + machine.CurrentState.Name);
                    continue;
                }
                try
                {
                    machine.Trigger(trigger);
                    Console.WriteLine("  now in " + machine.CurrentState.Name);
                }
                catch (KeyNotFoundException)
                {
                    Console.WriteLine("  unknown in " + machine.CurrentState.Name + "; its triggers: " + string.Join(", ", machine.CurrentState.transitionNames()));
                }
            }
        }
    }
}
