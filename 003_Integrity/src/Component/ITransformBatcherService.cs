using Integrity.Work;

namespace Integrity.Component
{
    // provide a consumer to register with the transform batcher in order
    // to play nice with the camera
    public interface ITransformBatcherService
    {
        /// <summary>
        /// Batch that camera-aware consumers add their transforms to.
        /// </summary>
        WorkEventSwapBatch TransformBatch { get; }
    }
}
