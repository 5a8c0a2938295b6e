using Microsoft.Xna.Framework;

namespace Integrity.Utils
{
    /// <summary>
    /// An interface to represent objects can can be serviced by the Camera service, the camera services is independent of the
    /// inner workings of the target and this should have functions that should service the requirements for those needs
    /// </summary>
    public interface IFollowable
    {
        /// <summary>
        /// The camera reads these values without needing to know the target's type.
        /// </summary>
        Vector3 Position { get; }
        Vector3 LookAt { get; }
        float LookAtAngleX { get; }
        float LookAtAngleY { get; }
    }
}
