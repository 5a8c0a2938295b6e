/*
 * Polls the gamepad for PlayerIndex on each Execute and calls the matching handler events, running
 * each one's Execute and then Complete right away. A, B and Start fire only on transitions:
 * pressed after released, or released after pressed. Sticks and triggers fire on every poll while
 * off zero, and once more on the poll where they come back to zero. The DPad fires when its state
 * changes and at least one direction is held. GetState is read anew for each control, so the
 * controls can come from separate samples.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
  
namespace Integrity.Work
{
    public class WorkEventInput : WorkEvent
    {
        /// <summary>
        /// Every handler event field must be assigned before Execute runs with a pad connected; a
        /// null one throws when its control fires.
        /// </summary>
        public WorkEvent LeftStickChange;
        /// <summary>
        /// The value fields are set before their handler runs, so handlers can read the current
        /// reading from them.
        /// </summary>
        public Vector2 LeftStickValue;
        public WorkEvent RightStickChange;
        public Vector2 RightStickValue;
        public WorkEvent RightTriggerChange;
        public float RightTriggerValue;
        private float prevRightTriggerValue;
        public WorkEvent LeftTriggerChange;
        public float LeftTriggerValue;
        private float prevLeftTriggerValue;
        public WorkEvent AButtonPressed;
        public WorkEvent AButtonReleased;
        /// <summary>
        /// Starts as Pressed (see constructor), so if A is up on the first connected poll,
        /// AButtonReleased fires once.
        /// </summary>
        public ButtonState prevAButtonState;
        public WorkEvent BButtonPressed;
        public WorkEvent BButtonReleased;
        public ButtonState prevBButtonState;
        public WorkEvent StartButtonPressed;
        public WorkEvent StartButtonReleased;
        public ButtonState prevStartButtonState;
        public WorkEvent DPadChange;
        public GamePadDPad DPadValue;
        private GamePadDPad prevDPadValue;

        public PlayerIndex PlayerIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the pad state again on each access.
        /// </summary>
        public bool IsConnected
        {
            get { return GamePad.GetState(PlayerIndex).IsConnected; }
        }

        private Vector2 prevLeftStickValue = Vector2.Zero;
        private Vector2 prevRightStickValue = Vector2.Zero;

        public WorkEventInput()
            : base()
        {
            PlayerIndex = PlayerIndex.One;
            prevAButtonState = ButtonState.Pressed;
        }

        public override void Execute()
        {
            // While disconnected, nothing fires and the previous values stay, so after
            // reconnection edges are measured against the state from before the disconnect.
            if (IsConnected)
            {
                ButtonState buttonState = GamePad.GetState(PlayerIndex).Buttons.A;

                if (buttonState == ButtonState.Pressed && prevAButtonState == ButtonState.Released)
                {
                    this.AButtonPressed.Execute();
                    this.AButtonPressed.Complete();
                }
                else if (buttonState == ButtonState.Released && prevAButtonState == ButtonState.Pressed)
                {
                    this.AButtonReleased.Execute();
                    this.AButtonReleased.Complete();
                }

                prevAButtonState = buttonState;

                buttonState = GamePad.GetState(PlayerIndex).Buttons.B;

                if (buttonState == ButtonState.Pressed && prevBButtonState == ButtonState.Released)
                {
                    this.BButtonPressed.Execute();
                    this.BButtonPressed.Complete();
                }
                else if (buttonState == ButtonState.Released && prevBButtonState == ButtonState.Pressed)
                {
                    this.BButtonReleased.Execute();
                    this.BButtonReleased.Complete();
                }

                prevBButtonState = buttonState;

                buttonState = GamePad.GetState(PlayerIndex).Buttons.Start;

                if (buttonState == ButtonState.Pressed && prevStartButtonState == ButtonState.Released)
                {
                    this.StartButtonPressed.Execute();
                    this.StartButtonPressed.Complete();
                }
                else if (buttonState == ButtonState.Released && prevStartButtonState == ButtonState.Pressed)
                {
                    this.StartButtonReleased.Execute();
                    this.StartButtonReleased.Complete();
                }

                prevStartButtonState = buttonState;
                
                LeftStickValue = GamePad.GetState(PlayerIndex).ThumbSticks.Left;

                // For example, a stick going from (0.5, 0) to (0, 0) fires on both polls, so the
                // handler sees the return to zero; from (0, 0) to (0, 0) it does not fire.
                if (!LeftStickValue.Equals(Vector2.Zero) || !prevLeftStickValue.Equals(Vector2.Zero))
                {
                    LeftStickChange.Execute();
                    LeftStickChange.Complete();
                }

                prevLeftStickValue = LeftStickValue;

                RightStickValue = GamePad.GetState(PlayerIndex).ThumbSticks.Right;

                if (!RightStickValue.Equals(Vector2.Zero) || !prevRightStickValue.Equals(Vector2.Zero))
                {
                    RightStickChange.Execute();
                    RightStickChange.Complete();
                }

                prevRightStickValue = RightStickValue;

                RightTriggerValue = GamePad.GetState(PlayerIndex).Triggers.Right;

                // Same rule as the sticks: a trigger going from 0.3 to 0 fires once with a value
                // of 0, then stays silent.
                if (RightTriggerValue != 0 || prevRightTriggerValue != 0)
                {
                    RightTriggerChange.Execute();
                    RightTriggerChange.Complete();
                }

                prevRightTriggerValue = RightTriggerValue;

                LeftTriggerValue = GamePad.GetState(PlayerIndex).Triggers.Left;

                if (LeftTriggerValue != 0 || prevLeftTriggerValue != 0)
                {
                    LeftTriggerChange.Execute();
                    LeftTriggerChange.Complete();
                }

                prevLeftTriggerValue = LeftTriggerValue;

                DPadValue = GamePad.GetState(PlayerIndex).DPad;
                

                // Letting go of every direction changes the value but fires nothing, because no
                // direction is pressed; going from Up to Up plus Left does fire.
                if (DPadValue != prevDPadValue)
                {
                    if (DPadValue.Down == ButtonState.Pressed ||
                        DPadValue.Up == ButtonState.Pressed ||
                        DPadValue.Left == ButtonState.Pressed ||
                        DPadValue.Right == ButtonState.Pressed)
                    {
                        DPadChange.Execute();
                        DPadChange.Complete();
                    }
                }

                prevDPadValue = DPadValue;
            }

            // Runs on every call, whether or not a pad is connected, after all the handlers that
            // fired.
            base.Execute();
        }
    }
}
