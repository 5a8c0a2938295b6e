/*
 * Builds a level from a description by dispatching each item to a registered AddComponent
 * delegate. The delegate is picked by the part of the item's name before its first underscore.
 * Names with no registered delegate are passed over.
 */
using System;
using System.Collections.Generic;
using System.Collections;using Integrity.Screen;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Integrity.Component;
using IntegrityLevel;
  
namespace Integrity.Level
{
    public class LevelFactory
    {
        private Hashtable componentCreatorMap;

        public LevelFactory()
        {
            componentCreatorMap = new Hashtable();
        }

        public void AddComponentAdder(string name, AddComponent addComponent)
        {
            // Hashtable.Add throws ArgumentException for a name already registered, so the old
            // adder must be removed first.
            componentCreatorMap.Add(name, addComponent);
        }

        public void RemoveComponentAdder(string name)
        {
            // Removing a name that was never added does nothing.
            componentCreatorMap.Remove(name);
        }

        public void AddLevel(Game game, LevelDescription levelDescription, Screen.Screen screen)
        {
            char[] separators = { '_' };
            for (int i = 0; i < levelDescription.Items.Count; i++)
            {
                String componentName = levelDescription.Items[i].Name;
                String[] nameSplit = componentName.Split(separators);
                // For example, "Wall_3" selects the adder under "Wall", and a name with no
                // underscore uses the whole name; an unregistered prefix yields null, so that item
                // is skipped without error.
                AddComponent addComponent = (AddComponent)componentCreatorMap[nameSplit[0]];
                if (addComponent != null)
                {
                    addComponent(levelDescription.Items[i], screen);
                }
            }
        }
    }
}
