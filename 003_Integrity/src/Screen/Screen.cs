#region File Description
//-----------------------------------------------------------------------------
// Screen.cs
//
// The Integrity Engine
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Integrity.Work;
using Integrity.Component;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Integrity.Screen
{
    ///<summary>
    ///The Screen class is one of the top level classes used to handle the game.
    ///It's designed to be a container for UpdateComponents and DrawComponents so
    ///that the IScreenManagerService can have a list of some games.
    ///Such as the menus, gameplay and loading screens.
    ///</summary>
    public class Screen : IScreenService
    {
        #region Vars
        ///<summary>
        ///A XNA Microsoft.Xna.Framework.Game used for all the platform specific frameworks
        ///</summary>
        private Microsoft.Xna.Framework.Game game;
        ///<summary> Important! used to know which componets have been created!</summary>
        private List<IntegrityComponent> components;
        ///<summary> Components that are .update as needed </summary>
        private List<UpdateComponent> updateComponents;
        ///<summary> Components that are drawn on screen as needed </summary>
        private List<DrawComponent> drawComponents;

        ///<summary> Used in the work
        ///tengine to more affectively  the 
        ///work associated with these game components</summary>
	    private UpdateComponent updateComponent;
	    
	    ///<summary> Used in the work
        ///tengine to more affectively  the 
        ///work associated with these game components</summary>
	    private DrawComponent drawableComponent;
		#endregion

        #region Get/Set
        ///<summary>
        ///Using the protected Microsoft.Xna.Framework.Game field game
        ///</summary> 
        protected Microsoft.Xna.Framework.Game Game { get { return game; } }
        #endregion

        #region Constructor / Destructor
        ///<summary>
        ///The Screen class is one of the top level classes used to handle the game.
        ///It's designed to be a container for UpdateComponents and DrawComponents so
        ///that the IScreenManagerService can have a list of some games.
        ///Such as the menus, gameplay and loading screens.
        ///</summary>
        public Screen(Microsoft.Xna.Framework.Game g)
        {
            // Each component kind gets its own list. DrawComponents also go into the update list,
            // which is why Dispose checks for membership in several lists.
            game = g;
            components = new List<IntegrityComponent>();
            updateComponents = new List<UpdateComponent>();
            drawComponents = new List<DrawComponent>();
        }

        ///<summary>
        ///Calls dispose on all components both Draw an Update
        ///</summary>
        public virtual void Dispose()
        {
            //Because  Lists can be filled into two lists, update
            //and draw and base class, lets play the game of King's 
            //chair here and only dispose the ones that are highest in 
            //the list, no need to dispose a single component twice.
            for (int i = 0; i < components.Count; ++i)
                components[i].Dispose();

            // Update components that are also in the base list were already disposed by the loop
            // above, so each is disposed only once.
            for (int i = 0; i < updateComponents.Count; ++i)
                if (!components.Contains(updateComponents[i]))
                    updateComponents[i].Dispose();

            // A DrawComponent is always in the update list too (see Add(DrawComponent)), so with
            // the checks as written this loop disposes nothing.
            for (int i = 0; i < drawComponents.Count; ++i)
                if (!components.Contains(drawComponents[i]) &&
                    !updateComponents.Contains(drawComponents[i]))
                    drawComponents[i].Dispose();


            ///Free the lists of contain components.
            components.Clear();
            // The lists are cleared only after disposal, because the membership checks above
            // depend on the lists still being filled.
            updateComponents.Clear();
            drawComponents.Clear();
        }
        #endregion

        #region Public Methods
        ///<summary>
        ///Add all services to the game. 
        ///You can now remove all activity associated with the screen automatially.
        ///</summary>
        public virtual void AddServices()
        {
            // The game's service container allows one provider per type, so only one screen at a
            // time can have its services added.
            Game.Services.AddService(typeof(IScreenService), this);
        }

        ///<summary>
        ///Remove services from the game. You can disable all activity associated
        ///with the screen by calling the following method.
        ///</summary>
        public virtual void RemoveServices()
        {
            Game.Services.RemoveService(typeof(IScreenService));
        }
        #endregion

        #region Component Adding Methods
        ///<summary>
        ///Add a IntegrityComponent to the screen.
        ///This will make it easy to handle enabled and
        ///disabling services for the IScreen class.
        ///</summary>
        public void Add(IntegrityComponent ic)
        {
            // Components in this list are disposed with the screen but are never updated or drawn
            // by it.
            components.Add(ic);
        }

        ///<summary>
        ///Remove a IntegrityComponent to the screen.
        ///This will make it easy to handle enabled and
        ///disabling services for the IScreen class.
        ///</summary>
        public void Remove(IntegrityComponent ic)
        {
            components.Remove(ic);
        }

        ///<summary>
        ///Add a UpdateComponent to the screen.
        ///This will make it easy to handle enabled and
        ///disabling services for the IScreen class.
        ///</summary>
        public void Add(UpdateComponent uc)
        {
            // Insertion keeps the list ordered by UpdateOrder, ascending.
            AddToSortedUpdateList(uc);
        }

        ///<summary>
        ///Remove a UpdateComponent to the screen.
        ///This will make it easy to handle enabled and
        ///disabling services for the IScreen class.
        ///</summary>
        public void Remove(UpdateComponent uc)
        {
            updateComponents.Remove(uc);
        }

        ///<summary>
        ///Add a DrawComponent to the screen.
        ///This will make it easy to handle enabled and
        ///disabling services for the IScreen class.
        ///</summary>
        public void Add(DrawComponent dc)
        {
            // A DrawComponent goes into both lists, so it is updated in UpdateOrder and drawn in
            // DrawOrder.
            AddToSortedUpdateList(dc);
            AddToSortedDrawList(dc);
        }

        ///<summary>
        ///Remove a DrawComponent to the screen.
        ///This will make it easy to handle enabled and
        ///disabling services for the IScreen class.
        ///</summary>
        public void Remove(DrawComponent dc)
        {
            // Both removals are needed, to mirror Add(DrawComponent).
            drawComponents.Remove(dc);
            updateComponents.Remove(dc);
        }
        #endregion

        ///<summary>
        ///How many DrawComponents are currently registered to the screen.
        ///</summary>
        public int DrawComponentCount { get { return drawComponents.Count; } }
        
        ///<summary>
        ///Virtual method to be overriden, called to update all game logic and not graphical
        ///referring to the UpdateComponent field
        ///</summary>
        public virtual void Update()
        {
            for (int i = 0; i < updateComponents.Count; ++i)
            {
                updateComponent = updateComponents[i];

                // Components with an UpdateCount of zero or less are skipped but keep their
                // position in the list.
                if (updateComponent.UpdateCount > 0)
                    updateComponent.Update();
            }
        }

        ///<summary>
        ///Virtual method to be overriden, called to update all graphical components.
        ///referring to the Draw field.
        ///</summary>
        public virtual void Draw()
        {
            for (int i = 0; i < drawComponents.Count; ++i)
            {
                drawableComponent = drawComponents[i];

                // A component that is not drawable keeps its place, so it is drawn in order again
                // once it becomes drawable.
                if (drawableComponent.IsDrawable)
                    drawableComponent.Draw();
            }
        }

        #region Private Methods
        ///<summary>
        ///Method called when adding new Update Components to the Screen,
        ///we want to order the Update Components so that we can accuratly
        ///update. Weird things happen when we don't update all our root
        ///components at the end.
        ///</summary>
        private void AddToSortedUpdateList(UpdateComponent uc)
        {
            ///Binary search Sorted List, no need to sort
            ///the list every time we add a new one.
            bool Found = false;
            int minIndex = 0;
            // maxIndex is exclusive, so the search range is [minIndex, maxIndex). On an empty list
            // the item is inserted at 0.
            int maxIndex = updateComponents.Count;
            int currentIndex = 0;

            if (maxIndex > 0)
            {
                while (!Found)
                {
                    // Example: with orders [10, 20, 30] and 25 to insert, the search probes index
                    // 1 (20) and then index 2 (30), and inserts at index 2.
                    currentIndex = (minIndex + maxIndex) / 2;

                    // Subtracting orders assumes their difference fits in an int; extreme
                    // UpdateOrder values would overflow and give the wrong sign.
                    int result = uc.UpdateOrder - updateComponents[currentIndex].UpdateOrder;
                    if (result > 0)
                        minIndex = currentIndex + 1;
                    else if (result < 0)
                        maxIndex = currentIndex;
                    else if (result == 0)
                        Found = true;

                    // Once the range is empty, minIndex is the first slot whose order is not below
                    // the new one.
                    if (minIndex == maxIndex)
                    {
                        // On an equal order the item goes in at the probed index, so its position
                        // among ties is not fixed.
                        currentIndex = minIndex; Found = true;
                    }
                    else if (minIndex > maxIndex)
                    {
                        currentIndex = minIndex; Found = true;
                    }
                }
            }

            // Insert at Count appends, which covers an order higher than every existing one.
            updateComponents.Insert(currentIndex, uc);
        }
        ///<summary>
        ///Method called when adding new Draw Components to the Screen,
        ///we want to order the Draw Components so that we can accuratly
        ///draw. Not drawing the sorted lists can causes graphical issues
        ///I.E. Transpanance etc...
        ///</summary>
        private void AddToSortedDrawList(DrawComponent dc)
        {
            ///Binary search Sorted List, no need to sort
            ///the list every time we add a new one.
            bool Found = false;
            int minIndex = 0;
            // Same search as the update list, keyed on DrawOrder, with maxIndex exclusive.
            int maxIndex = drawComponents.Count;
            int currentIndex = 0;

            if (maxIndex > 0)
            {
                while (!Found)
                {
                    currentIndex = (minIndex + maxIndex) / 2;

                    // Subtracting orders assumes the difference fits in an int.
                    int result = dc.DrawOrder - drawComponents[currentIndex].DrawOrder;
                    if (result > 0)
                        minIndex = currentIndex + 1;
                    else if (result < 0)
                        maxIndex = currentIndex;
                    else if (result == 0)
                        Found = true;

                    if (minIndex == maxIndex)
                    {
                        currentIndex = minIndex; Found = true;
                    }
                    else if (minIndex > maxIndex)
                    {
                        currentIndex = minIndex; Found = true;
                    }
                }
            }

            // Keeps drawComponents ascending by DrawOrder, so lower orders are drawn first.
            drawComponents.Insert(currentIndex, dc);
        }
        #endregion
    }

    ///<summary>
    ///Special type of Screen Class. Divergent from the regular screen service class,
    ///we want to have a Map and cameras. This screen class does that for the project.
    ///</summary>
    public class ScreenPlay : Screen, IScreenPlayService
    {
        private Integrity.GameMap.Map map;
        private Input input;
        private SleepManager sleepManager;
        private TransformBatcher transformBatcher;
        /// <summary>
        /// Get the Map for the screen
        /// </summary>
        public Integrity.GameMap.Map Map { get { return map; } }

        /// <summary>
        /// This is screen special type of service. This deals with gameplay.
        /// It will require it's own maps. Special type of screen component that makes a map
        /// required.
        /// </summary>
        /// <param name="g"></param>
        public ScreenPlay(Microsoft.Xna.Framework.Game g) : base(g)
        {
            // Input's constructor reads IScreenManagerService from the game services, so that
            // service must be registered before a ScreenPlay is built.
            input = new Input(Game);
            input.Initialize(new IntegrityDescription());
            // Input is added as an UpdateComponent, so it is updated in UpdateOrder (90) with the
            // other update components.
            Add(input);

            sleepManager = new SleepManager(Game);
            sleepManager.Initialize(new IntegrityDescription());
            Add(sleepManager);

            // The map is not added as a component, so it is not disposed with the screen.
            map = new Integrity.GameMap.Map();

            transformBatcher = new TransformBatcher(Game);
            // The transform batcher adds itself to this screen, so base.Dispose disposes whatever
            // it added.
            transformBatcher.AddToScreen(this);
        }

        #region Methods
        ///<summary>
        ///Disposes regular components (super) first, then
        ///the input, sleep manager and transform batcher
        ///</summary>
        public override void Dispose()
        {
            // Input and the sleep manager are in the update list, so base.Dispose already disposes
            // them once; the explicit calls below dispose them again.
            base.Dispose();

            Remove(input);
            Remove(sleepManager);

            input.Dispose();
            sleepManager.Dispose();
            transformBatcher.Dispose();
        }

        /// <summary>
        /// Add all services for this screen.
        /// </summary>
        public override void AddServices()
        {
            // Added in order: the screen first, then input and sleep, then this play service, then
            // the batcher. RemoveServices mirrors that order.
            base.AddServices();

            input.AddServices();
            sleepManager.AddServices();
            // Registered under its own interface, so IScreenService and IScreenPlayService both
            // resolve to this same screen.
            Game.Services.AddService(typeof(IScreenPlayService), this);
            transformBatcher.AddServices();
        }

        /// <summary>
        /// Remove all services for this screen.
        /// </summary>
        public override void RemoveServices()
        {
            base.RemoveServices();

            input.RemoveServices();
            sleepManager.RemoveServices();
            Game.Services.RemoveService(typeof(IScreenPlayService));
            transformBatcher.RemoveServices();
        }
        #endregion
    }
}
