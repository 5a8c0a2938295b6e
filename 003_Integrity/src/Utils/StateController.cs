/*
 * RegisterState pairs a StateEntity with a binding, and Update calls the Delegate of each binding
 * whose entity currently has that binding's State.
 */
using System;
using System.Collections.Generic;

namespace Integrity.Utils
{
    public class StateController
    {
        private List<StateEntity> stateEntities;

        private List<StateEntityBinding> tempBindings;
        private List<StateEntityBinding> bindings;

        public StateController()
        {
            stateEntities = new List<StateEntity>();

            tempBindings = new List<StateEntityBinding>(20);
            bindings = new List<StateEntityBinding>();
        }

        public void Update()
        {
            tempBindings.Clear();
            for (int i = 0; i < bindings.Count; ++i)
            {
                // The two lists are parallel: index i in both comes from one RegisterState call.
                if (stateEntities[i].State == bindings[i].State)
                {
                    tempBindings.Add(bindings[i]);
                }
            }

            // All states are checked before any delegate runs, so a delegate that changes a state
            // cannot change which bindings fire during this Update.
            for (int i = 0; i < tempBindings.Count; i++)
            {
                tempBindings[i].Delegate();
            }
        }

        public void RegisterState(StateEntity stateEntity, StateEntityBinding binding)
        {
            bindings.Add(binding);
            stateEntities.Add(stateEntity);
        }
    }
}
