using Integrity.Screen;
using Integrity.Utils;
using Integrity.Work;

namespace Integrity.Component
{
    /// <summary>
    /// Represents a camera that can be contorlled by the input event component
    /// </summary>
    public interface ICameraService
    {
        // a copy of the camera the IDrawable objects use
        CameraDescription DrawDescription { get; }

        /// <summary>
        /// The copy of the camera that the UpdateComponents and the input event uses
        /// </summary>
        CameraDescription UpdateDescription { get; }

        /// <summary>
        /// The follow work is queued into the given batch.
        /// </summary>
        void Follow(WorkEventBatch b, IFollowable v);

        /// <summary>
        /// Since follow components, with a collision radius
        /// </summary>
        MapComponent CollisionTestComponent { get; }
    }
}
