#region File Description
//-----------------------------------------------------------------------------
// Input.cs
//
// The Integrity Engine
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;
#endregion

namespace Integrity.Component
{
    ///<summary>
    ///UpdateComponent handling gamepad input for Controlling your game.
    ///Dependency : IScreenManagerService
    ///</summary>
    public class Input : UpdateComponent,  IInputService
    {
        #region Vars
        /// <summary>
        /// Delegate for player to be updated for either keyboard or player.
        /// </summary>
        private delegate void UpdateInput();

        /// <summary>
        /// Instance of delegate to update keyboard
        /// </summary>
        private UpdateInput updateKeyboard;
        /// <summary>
        /// Instance of delegate to update gamepad.
        /// </summary>
        private UpdateInput updateGamePad;
        /// <summary>
        /// Current delegate in use, switch to either
        /// keyboard or gamepad depending on whether the gamepad is connected.
        /// </summary>
        private UpdateInput update;
        /// <summary>
        /// Input WorkEvent to be registered
        /// in the work queue. Handles the GamePad's input
        /// </summary>
        private WorkEventInput input;

        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// left stick input.
        /// </summary>
        private WorkEventSyncBatch leftStickChange;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// right stick input.
        /// </summary>
        private WorkEventSyncBatch rightStickChange;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// A Button Press input.
        /// </summary>
        private WorkEventSyncBatch aButtonPress;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// A Button Press release input.
        /// Uses WorkEventSwapBatch to handle so that a player doesn't accidently 
        /// release before he's able to read the status.
        /// </summary>
        private WorkEventSwapBatch aButtonRelease;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// b Button Press input.
        /// </summary>
        private WorkEventSyncBatch bButtonPress;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// b Button Press release input.
        /// </summary>
        private WorkEventSyncBatch bButtonRelease;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// right trigger input.
        /// </summary>
        private WorkEventSyncBatch rightTriggerChange;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// left trigger input.
        /// </summary>
        private WorkEventSyncBatch leftTriggerChange;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// start button press input.
        /// </summary>
        private WorkEventSyncBatch startButtonPress;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// release start button input.
        /// </summary>
        private WorkEventSyncBatch startButtonRelease;
        /// <summary>
        /// WorkEvent registered in the work queue to handle 
        /// the DPad change input.
        /// </summary>
        private WorkEventSyncBatch dPadChange;

        ///<summary> Previous state of left stick </summary>
        private Vector2 prevLeftStickValue;
        ///<summary> Previous state of right stick </summary>
        private Vector2 prevRightStickValue;
        ///<summary> Previous state of right trigger </summary>
        private float prevRightTriggerValue;
        ///<summary> Previous state of left trigger </summary>
        private float prevLeftTriggerValue;
	    ///<summary> Previous state of A Button </summary>
	    private bool prevAButton;
	    ///<summary> Previous state of B Button </summary>
	    private bool prevBButton;
	    
	    /// <summary>
	    /// UpdateComponent wants to know inputComplete. 
	    /// </summary>
        private StateChange inputComplete;
        /// <summary> StateChange used to release work lock</summary>
	    private StateChange leftStickComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange rightStickComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange aButtonPressComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange aButtonReleaseComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange bButtonPressComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange bButtonReleaseComplete; 
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange startButtonPressComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange startButtonReleaseComplete; 
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange rightTriggerComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange leftTriggerComplete;
	    /// <summary> StateChange used to release work lock</summary>
	    private StateChange dPadComplete;
        #endregion
        #region Constructor
        /// <summary>
        /// UpdateComponent handling gamepad input for Controlling your game.
        /// Dependency : IScreenManagerService
        /// </summary>
        /// <param name="g"></param>
	    public Input(Microsoft.Xna.Framework.Game g) : base(g)
	    {
		    // The StateChange fields are bound to the callbacks once, so the same delegate
		    // instances are passed to the state registrations below.
		    leftStickComplete = LeftStickComplete;
		    rightStickComplete = RightStickComplete;
		    rightTriggerComplete = RightTriggerComplete;
		    leftTriggerComplete = LeftTriggerComplete;
		    aButtonPressComplete = AButtonPressComplete;
		    aButtonReleaseComplete = AButtonReleaseComplete;
		    bButtonPressComplete = BButtonPressComplete;
		    bButtonReleaseComplete = BButtonReleaseComplete;
		    startButtonPressComplete = StartButtonPressComplete;
		    startButtonReleaseComplete = StartButtonReleaseComplete;
		    dPadComplete = DPadComplete;
		    
		    
		    prevLeftStickValue = Vector2.Zero;
		    prevRightStickValue = Vector2.Zero;
		    
		    // Starting with the A button marked as pressed means an Enter that is already held
		    // when input starts does not fire a press; it must be released first.
		    prevAButton = true;
			    
            updateKeyboard = UpdateKeyBoard;
            updateGamePad = UpdateGamePad;

            input = new WorkEventInput();
            // The main input event is queued with the highest priority, so a poll runs ahead of
            // lower-priority work.
            input.AddToWorkQueueMethod = Worker.AddHighest;
            input.UpdateComponent = this;
            IScreenManagerService screenManagerService = 
                (IScreenManagerService)g.Services.GetService
                    (typeof(IScreenManagerService));
            // Throws NullReferenceException if no IScreenManagerService is registered yet.
            input.PlayerIndex = screenManagerService.PrimaryPlayerIndex;
            
            leftStickChange = new WorkEventSyncBatch();
            leftStickChange.UpdateComponent = this;
            input.LeftStickChange = leftStickChange;
            
            rightStickChange = new WorkEventSyncBatch();
            rightStickChange.UpdateComponent = this;
            input.RightStickChange = rightStickChange;
            
            rightTriggerChange = new WorkEventSyncBatch();
            rightTriggerChange.UpdateComponent = this;
            input.RightTriggerChange = rightTriggerChange;
            
            leftTriggerChange = new WorkEventSyncBatch();
            leftTriggerChange.UpdateComponent = this;
            input.LeftTriggerChange = leftTriggerChange;
            
            aButtonPress = new WorkEventSyncBatch();
            aButtonPress.UpdateComponent = this;
            input.AButtonPressed = aButtonPress;
            
            aButtonRelease = new WorkEventSwapBatch();
            aButtonRelease.UpdateComponent = this;
            input.AButtonReleased = aButtonRelease;
            
            bButtonPress = new WorkEventSyncBatch();
            bButtonPress.UpdateComponent = this;
            input.BButtonPressed = bButtonPress;
            
            bButtonRelease = new WorkEventSyncBatch();
            bButtonRelease.UpdateComponent = this;
            input.BButtonReleased = bButtonRelease;
            
            startButtonPress = new WorkEventSyncBatch();
            startButtonPress.UpdateComponent = this;
            input.StartButtonPressed = startButtonPress;
            
            startButtonRelease = new WorkEventSyncBatch();
            startButtonRelease.UpdateComponent = this;
            input.StartButtonReleased = startButtonRelease;
            
            
            dPadChange = new WorkEventSyncBatch();
            dPadChange.UpdateComponent = this;
            input.DPadChange = dPadChange;
            
            // The connection is checked once at construction, so the bound completion callback
            // does not change if a gamepad connects later.
            if(input.IsConnected)
                inputComplete = UpdateGamePad;
            else
                inputComplete = UpdateKeyBoard;
            
            // The release events for A, B and Start get no completion binding here, so their
            // Complete callbacks are never registered.
            stateController.RegisterState(leftStickChange.StateEntity, 
                new StateEntityBinding(WorkState.COMPLETE_STATE, leftStickComplete));
            
            stateController.RegisterState(rightStickChange.StateEntity,
                new StateEntityBinding(WorkState.COMPLETE_STATE, rightStickComplete));
                
            stateController.RegisterState(rightTriggerChange.StateEntity, 
                new StateEntityBinding(WorkState.COMPLETE_STATE, rightTriggerComplete));
    
            stateController.RegisterState(leftTriggerChange.StateEntity,
                new StateEntityBinding(WorkState.COMPLETE_STATE, leftTriggerComplete));
               
            stateController.RegisterState(dPadChange.StateEntity,
                new StateEntityBinding(WorkState.COMPLETE_STATE, dPadComplete));
            
            stateController.RegisterState(aButtonPress.StateEntity,
                new StateEntityBinding(WorkState.COMPLETE_STATE, aButtonPressComplete));
            
            stateController.RegisterState(bButtonPress.StateEntity,
                new StateEntityBinding(WorkState.COMPLETE_STATE, bButtonPressComplete));
            
            stateController.RegisterState(startButtonPress.StateEntity,
                new StateEntityBinding(WorkState.COMPLETE_STATE, startButtonPressComplete));
    	    
            // Each time the poll event completes, the keyboard or gamepad handler runs and
            // re-queues the poll, which keeps polling going.
            stateController.RegisterState(input.StateEntity, 
                new StateEntityBinding(WorkState.COMPLETE_STATE, inputComplete));
        
            // Sets Input's place in the screen's ascending UpdateOrder list.
            UpdateOrder = 90;
        }
		#endregion
	    
	    #region Methods
	    /// <summary>
	    /// Add service to the game
	    /// </summary>
	    public override void AddServices()
	    {
	        base.AddServices();
	        Game.Services.AddService(typeof(IInputService), this);
	    }
	    
	    /// <summary>
	    /// Remove service to the game
	    /// </summary>
	    public override void RemoveServices()
	    {
	        base.RemoveServices();
	        Game.Services.RemoveService(typeof(IInputService));
	    }
	    
	    ///<summary>
		///Overriden from IntegrityComponent
		///</summary>
		///<param name="id">A <see cref="IntegrityDescription"/></param>
		public override void Initialize(IntegrityDescription id)
		{
		    base.Initialize(id);
		    // Defaults to the keyboard and switches only if a gamepad is connected at initialize
		    // time.
		    update = updateKeyboard;

	        if(input.IsConnected)
                update = updateGamePad;
		    
		    // Queues the first poll; later polls are queued from the update handlers.
		    input.AddToQueue();
		}
		#endregion
		
		#region IInput Properties
		/// <summary>
		/// Left stick value
		/// </summary>
		public Vector2 LeftStick{get{return input.LeftStickValue;}}
		///<summary>
		///right stick value
		///</summary>
		public Vector2 RightStick{get{return input.RightStickValue;}}
		///<summary>
		///Right trigger value
		///</summary>
		public float RightTrigger{get{return input.RightTriggerValue;}}
		///<summary>
		///Left trigger value
		///</summary>
		public float LeftTrigger{get{return input.LeftTriggerValue;}}
        
        ///<summary>
        ///D Pad Value
        ///</summary>
        public GamePadDPad DPad { get { return input.DPadValue; } }

        ///<summary>
        ///Queue to add to alert when left stick value changes 
        ///</summary>
		public AddToWorkQueue LeftStickQueue { get { return leftStickChange.AddWorkRequest; } }
		///<summary>
        ///Queue to add to alert when right stick value changes 
        ///</summary>
		public AddToWorkQueue RightStickQueue { get { return rightStickChange.AddWorkRequest; } }
		///<summary>
        ///Queue to add to alert when right trigger value changes 
        ///</summary>
		public AddToWorkQueue RightTriggerQueue { get { return rightTriggerChange.AddWorkRequest; } }
		///<summary>
        ///Queue to add to alert when left trigger value changes 
        ///</summary>
		public AddToWorkQueue LeftTriggerQueue { get { return leftTriggerChange.AddWorkRequest; } }
        ///<summary>
        ///Queue to add to alert when d pad value changes changes 
        ///</summary>
		public AddToWorkQueue DPadQueue { get { return dPadChange.AddWorkRequest; } }
		
		///<summary>
        ///Queue to add to alert when a button  is pressed 
        ///</summary>
		public AddToWorkQueue AButtonPressQueue { get { return aButtonPress.AddWorkRequest; } }
        ///<summary>
        ///Queue to add to alert when b button is pressed 
        ///</summary>
		public AddToWorkQueue BButtonPressQueue { get { return bButtonPress.AddWorkRequest; } }
        ///<summary>
        ///Queue to add to alert when start button is pressed 
        ///</summary>
		public AddToWorkQueue StartButtonPressQueue{ get { return startButtonPress.AddWorkRequest; } }
		#endregion
	    
	    #region IContainer Methods
	    
		///<summary>
		///Called by registered Left Stick WorkEventBatch
		///</summary>
		public void LeftStickComplete()
		{
			// The state is reset to idle before Sync, so the batch can complete again next time.
			leftStickChange.StateEntity.State = WorkState.IDLE_STATE;
			leftStickChange.Sync();
		}
		
		///<summary>
		///Called by registered Right Stick WorkEventBatch
		///</summary>
		private void RightStickComplete()
		{
			rightStickChange.StateEntity.State = WorkState.IDLE_STATE;
			rightStickChange.Sync();
		}
		
		///<summary>
		///Called by registered Right Trigger WorkEventBatch
		///</summary>
		private void RightTriggerComplete()
		{
			rightTriggerChange.StateEntity.State = WorkState.IDLE_STATE;
			rightTriggerChange.Sync();
		}
	
		///<summary>
		///Called by registered Left Trigger WorkEventBatch
		///</summary>
		public void LeftTriggerComplete()
		{
			leftTriggerChange.StateEntity.State = WorkState.IDLE_STATE;
			leftTriggerChange.Sync();
		}
		
		///<summary>
		///Called by registered A Button Press WorkEventBatch
		///</summary>
		private void AButtonPressComplete()
		{
			aButtonPress.StateEntity.State = WorkState.IDLE_STATE;
			aButtonPress.Sync();
		}
		
		///<summary>
		///Called by registered A Button Release WorkEventBatch
		///</summary>
		private void AButtonReleaseComplete()
		{
			aButtonRelease.StateEntity.State = WorkState.IDLE_STATE;
			aButtonRelease.Sync();
			// The swap comes after Sync, so the listeners that were just synced are the ones
			// swapped out.
			aButtonRelease.Swap();
		}
		
		///<summary>
		///Called by registered B Button Press WorkEventBatch
		///</summary>
		private void BButtonPressComplete()
		{
			bButtonPress.StateEntity.State = WorkState.IDLE_STATE;
			bButtonPress.Sync();
		}
		
		///<summary>
		///Called by registered B Button Release WorkEventBatch
		///</summary>
		private void BButtonReleaseComplete()
		{
			bButtonRelease.StateEntity.State = WorkState.IDLE_STATE;
			bButtonRelease.Sync();
		}
		
		///<summary>
		///Called by registered Start Button Press WorkEventBatch
		///</summary>
		private void StartButtonPressComplete()
		{
			startButtonPress.StateEntity.State = WorkState.IDLE_STATE;
			startButtonPress.Sync();
		}
		
		///<summary>
		///Called by registered Start Button Release WorkEventBatch
		///</summary>
		private void StartButtonReleaseComplete()
		{
			startButtonRelease.StateEntity.State = WorkState.IDLE_STATE;
			startButtonRelease.Sync();
		}
		
		///<summary>
		///Called by registered DPad WorkEventBatch
		///</summary>
		private void DPadComplete()
		{
			dPadChange.StateEntity.State = WorkState.IDLE_STATE;
			dPadChange.Sync();
		}
		#endregion
		
		#region Private Methods
		///<summary>
		///Method called on update to update keyboard.
		///</summary>
		private void UpdateKeyBoard()
		{
	    	// The axes are reset every poll, because the key handling below adds unit vectors to
	    	// the current value.
	    	input.LeftStickValue = Vector2.Zero;
	    	input.RightStickValue = Vector2.Zero;
	    	input.RightTriggerValue = 0.0f;
	    	KeyboardState state = Keyboard.GetState();
	    	
            // Opposite keys cancel each other. Diagonals have length sqrt(2) and are not
            // normalised: W+D gives (1,1).
            if(state.IsKeyDown(Keys.W)){input.LeftStickValue += Vector2.UnitY;}
            if(state.IsKeyDown(Keys.S)){input.LeftStickValue -= Vector2.UnitY;}
            if(state.IsKeyDown(Keys.A)){input.LeftStickValue -= Vector2.UnitX;}
            if(state.IsKeyDown(Keys.D)){input.LeftStickValue += Vector2.UnitX;}
		    // Fires while the stick is off zero and once more on the poll where it returns to
		    // zero, so listeners see the release.
		    if(!input.LeftStickValue.Equals(Vector2.Zero) || !prevLeftStickValue.Equals(Vector2.Zero))
	    	{
			    leftStickChange.Execute();
			    leftStickChange.Complete();
		    }
            
            prevLeftStickValue = input.LeftStickValue;
            
            if(state.IsKeyDown(Keys.Up)){input.RightStickValue += Vector2.UnitY;}
            if(state.IsKeyDown(Keys.Down)){input.RightStickValue -= Vector2.UnitY;}
            if(state.IsKeyDown(Keys.Left)){input.RightStickValue -= Vector2.UnitX;}
            if(state.IsKeyDown(Keys.Right)){input.RightStickValue += Vector2.UnitX;}
            
		    if(!input.RightStickValue.Equals(Vector2.Zero) || !prevRightStickValue.Equals(Vector2.Zero))
	    	{
			    rightStickChange.Execute();
			    rightStickChange.Complete();
		    }
            prevRightStickValue = input.RightStickValue;
            
            
            // The trigger is digital: 1 while Space is held, 0 otherwise.
            if(state.IsKeyDown(Keys.Space))
                input.RightTriggerValue = 1;
	        else
	            input.RightTriggerValue = 0;
	            
            if(input.RightTriggerValue != 0.0f || prevRightTriggerValue != 0.0f)
		    {
			    rightTriggerChange.Execute();
			    rightTriggerChange.Complete();
            }
            prevRightTriggerValue = input.RightTriggerValue;
            
            // LeftTriggerValue is not reset at the top, but this if/else always sets it.
            if(state.IsKeyDown(Keys.LeftShift))
                input.LeftTriggerValue = 1;
	        else
	            input.LeftTriggerValue = 0;
	        
	        if(input.LeftTriggerValue != 0.0f || prevLeftTriggerValue != 0.0f)
		    {
			    leftTriggerChange.Execute();
			    leftTriggerChange.Complete();
            }
        
            prevLeftTriggerValue = input.LeftTriggerValue;
	    
	    
            bool enter = false;
            if(state.IsKeyDown(Keys.Enter))
                enter = true;
                
            // Fires only on the rising edge. Enter raises both the A and the Start press events.
            if(enter && !prevAButton)
            {
                aButtonPress.Execute();
                aButtonPress.Complete();       
                startButtonPress.Execute();
                startButtonPress.Complete();
            }
            prevAButton = enter;
            
            
            bool escape = false;
            if(state.IsKeyDown(Keys.Escape))
                escape = true;
                
            // Escape is edge-detected the same way and maps to the B press event.
            if(escape && !prevBButton)
            {
                bButtonPress.Execute();
                bButtonPress.Complete();
            }
            
            prevBButton = escape;
            
            // Re-queues the poll, so keyboard polling continues every cycle.
            input.AddToQueue();
		}
		
		///<summary>
		///Method called on update to update GamePad.
		///</summary>
		private void UpdateGamePad()
		{
		    // The gamepad path only re-queues; the stick, trigger and button values come from the
		    // input event itself.
		    input.AddToQueue();
		}
        #endregion
    }
}
