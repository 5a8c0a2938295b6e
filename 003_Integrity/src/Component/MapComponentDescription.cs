using Microsoft.Xna.Framework;

namespace Integrity.Component
{
    /// <summary>
    /// Packages up all the information a map component needs
    /// to replicate itself i.e. used mostly for networking.
    /// </summary>
    [System.Serializable()]
    public class MapComponentDescription : IntegrityDescription
    {
        /// <summary>
        /// The world (transformation) matrix.
        /// </summary>
        public Matrix World;
        /// <summary>
        /// The bounding box of the component.
        /// </summary>
        public BoundingBox BoundingBox;
        /// <summary>
        /// The minimun offset in the x, y, z.
        /// </summary>
        public Vector3 MinOffset;
        /// <summary>
        /// The maximum offset in all directions.
        /// </summary>
        public Vector3 MaxOffset;
        /// <summary>
        /// A unit scale component that can be used to initialize the
        /// World matrix.
        /// </summary>
        public Vector3 Scale;
        /// <summary>
        /// A prederemined amount of rotation about the x, y and z axes.
        /// </summary>
        public Vector3 Rotation;
        /// <summary>
        /// The weight of the component.  Completely optional.
        /// </summary>
        public int Weight;

        public MapComponentDescription()
        {
            // Only Scale gets a non-default value. World keeps the struct default of all zeros,
            // not identity, until set.
            Scale = Vector3.One;
        }
        /// <summary>
        /// Copies the Map Component Description.
        /// </summary>
        /// <param name="id">Map Component Description to copy.</param>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            // id must be a MapComponentDescription, or the cast throws. Every copied field is a
            // value type, so nothing is shared with the source.
            MapComponentDescription d = (MapComponentDescription)id;
            World = d.World;
            BoundingBox = d.BoundingBox;
            MinOffset = d.MinOffset;
            MaxOffset = d.MaxOffset;
            Weight = d.Weight;
            Scale = d.Scale;
            Rotation = d.Rotation;
        }
    }
}
