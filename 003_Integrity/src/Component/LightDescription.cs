#region File Description
    //-----------------------------------------------------------------------------
    // LightDescription.cs
    //
    // The Integrity Engine
    //-----------------------------------------------------------------------------
#endregion
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Integrity.Component
{
    ///<summary>
    ///Special description for the Light component structure.
    ///Contains all information associated with the Light Direction
    ///Lamp Default Direction and default Color. Light Color is not
    ///called color because the Color refers to specific colors for
    ///the game engine itself.
    ///</summary>
    public class LightDescription : IntegrityDescription
    {
        ///<summary>
        /// Lamp Default Direction and direction is the same variable. 
        /// Default Direction to be configured and set. Integrity
        /// has a LampService that reflects a Lamp's current direction
        /// and allows the user to set it. So in reality Direction is 
        /// the currentDirection too but it's the default direction.
        ///</summary>
        public Vector3 Direction;
        ///<summary> Default Color of the Lamp
        /// Vector3 of RGB
        ///</summary>
        public Vector3 Color;

        ///<summary>
        ///Special description for the Light component structure.
        ///Contains all information associated with the Light Direction
        ///Lamp Default Direction and default Color. Light Color is not
        ///called color because the Color refers to specific colors for
        ///the game engine itself.
        ///</summary>
        public LightDescription() { }

        ///<summary>
        ///Method to copy the passed in description into this description.
        ///Used for procedural content generation.
        ///</summary>
        ///<param name="id">A <see cref="IntegrityDescription"/> source description</param>
        public override void Copy(IntegrityDescription id)
        {
            // Throws InvalidCastException if the source is not a LightDescription, and does so
            // only after the base fields have been copied.
            base.Copy(id);

            LightDescription ld = (LightDescription)id;
            // Vector3 is a struct, so Direction and Color are copied by value and later changes to
            // the source do not affect this description.
            Direction = ld.Direction;
            Color = ld.Color;
        }
    }
}
