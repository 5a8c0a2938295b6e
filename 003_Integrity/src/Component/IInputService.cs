/*
 * Gamepad input contract: current stick, trigger and d-pad values, and one AddToWorkQueue delegate
 * for each control.
 */
using Microsoft.Xna.Framework.Input;
using Integrity.Work;
using Microsoft.Xna.Framework;

namespace Integrity.Component
{
    /// <summary>
    /// The new value is passed by ref, so a handler works on the caller's variable directly and the
    /// caller sees any change the handler makes.
    /// </summary>
    public delegate void InputChange(ref Vector2 newValue);
    
    public interface IInputService
    {
        Vector2 LeftStick { get; }
        Vector2 RightStick { get; }
        float RightTrigger { get; }
        float LeftTrigger { get; }
        GamePadDPad DPad { get; }

        AddToWorkQueue LeftStickQueue { get; }
        AddToWorkQueue RightStickQueue { get; }
        AddToWorkQueue RightTriggerQueue { get; }
        AddToWorkQueue LeftTriggerQueue { get; }

        AddToWorkQueue DPadQueue { get; }
        AddToWorkQueue AButtonPressQueue { get; }
        AddToWorkQueue BButtonPressQueue { get; }

        AddToWorkQueue StartButtonPressQueue { get; }
    }
}
