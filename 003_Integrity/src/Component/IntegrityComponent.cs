using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Utils;
using Integrity.Work;
using Integrity.GameMap;

namespace Integrity.Component
{
    [Serializable]
    public class IntegrityDescription
    {
        public IntegrityDescription()
        {
        }
        public virtual void Copy(IntegrityDescription id)
        {
        }
    }
    
    // Base class for all integrity specific components, defining an Initialize method to set it up.
    // This is primarily to define an interface for dependent objects once initialized return and request needed
    // objects through the initialize mechanism
    public abstract class IntegrityComponent
    {
        /// <summary>
        /// Ids start at Int32.MinValue so that the full int range is available before wrapping. The
        /// increment is not atomic, so components must be constructed on one thread.
        /// </summary>
        private static int count = Int32.MinValue;
        
        private int id;
        public int Id { get { return id; } }
        private Game game;
        public Game Game { get { return game; } }
        protected IntegrityDescription Description;
        /// <summary>
        /// Description is replaced by derived classes with a more specific type before Initialize
        /// copies into it.
        /// </summary>
        protected IntegrityComponent(Game g)
        {
            id = count++;
            game = g;
            Description = new IntegrityDescription();
        }
        public virtual void Initialize(IntegrityDescription d)
        {
          // Copies values into this component's own Description, so later changes to d have no
          // effect on it.
          Description.Copy(d);
        }
        public virtual void Dispose()
        {}
        public virtual void AddServices()            
        {}
        public virtual void RemoveServices()
        {
        }
    }

    // Base class for any component that requires updates, the Update() function can be overriden in derived classes with
    // at minimum base.Update() to ensure the update count is reset correctly.
    public abstract class UpdateComponent : IntegrityComponent
    {        
        private StateController sc = null;
        /// <summary>
        /// This is a public field rather than a property, so worker threads can pass it by ref to
        /// Interlocked.Increment. It counts jobs completed since the last Update.
        /// </summary>
        public int UpdateCount;
        protected StateController stateController { get { return sc; } }
        public int UpdateOrder = 1000;
        protected UpdateComponent(Game g)
            : base(g) 
        {
            sc = new StateController();
        }
        public virtual void Update()
        {
            // The count is reset before the state controller runs, so completions arriving during
            // the controller's callbacks count toward the next frame.
            UpdateCount = 0;
            stateController.Update();
        }
    }

    // Class to define basic on screen drawable item for maps or billboarded objects
    public abstract class DrawComponent : UpdateComponent
    {
        public bool IsDrawable = true;
        public int DrawOrder = 1000;
        protected DrawComponent(Game g)
            : base(g)
        {}

        protected GraphicsDevice GraphicsDevice
        {
            get
            {
                return Game.GraphicsDevice;
            }
        }
        public virtual void Draw()
        {
        }
    }

    public class MapComponent : DrawComponent
    {
        private List<MapCell> footPrint = null;
        public List<MapCell> FootPrint { get { return footPrint; } }

        public MapComponentDescription MapComponentDescription
        {
            // The cast is valid because the constructor replaces Description with a
            // MapComponentDescription.
            get { return (MapComponentDescription)Description; }
        }
        protected Matrix drawWorld;
        protected CameraDescription cameraDescription;
        protected ICameraService cameraService;

        public bool InCameraFrustum = true;

        private BoundingSphere boundingSphere;
        public MapComponent(Game game)
            : base(game)
        {
            footPrint = new List<MapCell>();
            footPrint.Capacity = 10;
            UpdateCount = 0;
            // Replaces the base IntegrityDescription so that the MapComponentDescription cast
            // succeeds.
            Description = new MapComponentDescription();
            boundingSphere = new BoundingSphere();
        }
        public override void Initialize(IntegrityDescription description)
        {
            base.Initialize(description);
            // The ICameraService must already be registered, or the next line throws
            // NullReferenceException.
            cameraService = (ICameraService)Game.Services.GetService(typeof(ICameraService));
            cameraDescription = cameraService.DrawDescription;
            drawWorld = MapComponentDescription.World;
        }
        public virtual void WorldUpdate()
        {
            drawWorld = MapComponentDescription.World;
            // The bounding sphere is rebuilt only here, so culling in Draw uses the box as of the
            // last WorldUpdate.
            BoundingSphere.CreateFromBoundingBox(ref MapComponentDescription.BoundingBox, out boundingSphere);
        }
        public override void Draw()
        {
            base.Draw();
            // Culling is refreshed every Draw. Derived Draw methods must call base.Draw first so
            // that InCameraFrustum is current.
            InCameraFrustum = false;
            if (cameraDescription.BoundingFrustum.Intersects(boundingSphere))
            {
                InCameraFrustum = true;
            }
        }
        public virtual bool IsAcceptableCellCompanion(MapCell cell, MapComponent gmc)
        {
            bool intersect = false;
            // Two components are acceptable in the same cell only when their bounding boxes do not
            // intersect. Boxes that merely touch count as intersecting.
            MapComponentDescription.BoundingBox.Intersects(ref gmc.MapComponentDescription.BoundingBox, out intersect);
            return !intersect;
        }
        public virtual void CollideMap(MapComponent mc) {}
        public virtual bool Collide(MapComponent mc)
        {
            return false;
        }
    }

}
