/*
 * Checks engine pieces against the expected results: a BasicComponent's bounding box and textures,
 * a copied camera's frustum, a track search along a walled corridor, and a track follower's step.
 * The component test loads content, so it runs through the fixture on the game's thread. The other
 * tests build their objects directly. Being in the "Game" collection, the class shares the one
 * GameFixture with the other classes in that collection, and xUnit runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Integrity.Component;
using Integrity.GameMap;
using Integrity.Utils;
using Integrity.Work;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace EldaNor.Tests
{
    [Collection("Game")]
    public class EngineTests
    {
        private readonly GameFixture fixture;

        public EngineTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AComponentBoxesItsTurnedModelAndLoadsTheTexturesOfEachInitialize()
        {
            fixture.ToTitle();
            fixture.Run(() =>
            {
                BasicComponentDescription description = new BasicComponentDescription();
                description.ModelName = "Floor";
                description.TextureNames.Add("TitleFloor");
                description.World = Matrix.CreateRotationY(MathHelper.PiOver4);
                BasicComponent component = new BasicComponent(fixture.Game);
                component.Initialize(description);

                Model model = fixture.Game.Content.Load<Model>("Floor");
                // Each corner of the model's own box, turned by the same 45° world, must fall
                // inside or on the component's box. So the component's box has to cover the turned
                // model, not just the unturned one.
                BoundingBox modelBox = ModelHelper.CalcBB(model, new Matrix[model.Bones.Count], "Floor")[0];
                foreach (Vector3 corner in modelBox.GetCorners())
                    Assert.NotEqual(ContainmentType.Disjoint, component.MapComponentDescription.BoundingBox.Contains(Vector3.Transform(corner, description.World)));

                BasicComponentDescription other = new BasicComponentDescription();
                other.ModelName = "Floor";
                other.TextureNames.Add("MatterhornBarracks");
                component.Initialize(other);
                // The private list is read by reflection. Since ContentManager hands back its
                // cached asset for a name, Same with Single means a second Initialize leaves only
                // the new texture, with no TitleFloor kept from the first.
                List<Texture2D> textures = (List<Texture2D>)typeof(BasicComponent).GetField("textures", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
                Assert.Same(fixture.Game.Content.Load<Texture2D>("MatterhornBarracks"), Assert.Single(textures));
            });
        }

        [Fact]
        public void ACopiedCameraKeepsItsOwnFrustumWhenTheOriginalMoves()
        {
            CameraDescription update = new CameraDescription();
            update.FieldOfView = MathHelper.PiOver4;
            update.AspectRatio = 16f / 9f;
            update.NearPlaneDistance = 0.01f;
            update.FarPlaneDistance = 200;
            update.Position = new Vector3(0, 0, 5);
            update.UpVector = Vector3.Up;
            update.UpdateProjection();
            update.UpdateView();
            CameraDescription draw = new CameraDescription();
            // Only the original is moved after the copy. The copy's frustum must still match its
            // own view and projection.
            draw.Copy(update);

            update.Position = new Vector3(10, 0, 5);
            update.UpdateView();

            Assert.Equal(draw.View * draw.Projection, draw.BoundingFrustum.Matrix);
        }

        /// <summary>
        /// A walled corridor on row z = 10 from x = 3001 to 3010, far along X as a large map has it.
        /// </summary>
        private static Map Corridor()
        {
            Map map = new Map();
            // Walls along z 9.1–9.9 and 11.1–11.9, with end caps at x 3000.1–3000.9 and
            // 3011.1–3011.9, leave the cells x = 3001 to 3010 on row z = 10 open.
            Wall(map, new Vector3(3000.1f, 0, 9.1f), new Vector3(3011.9f, 0.9f, 9.9f));
            Wall(map, new Vector3(3000.1f, 0, 11.1f), new Vector3(3011.9f, 0.9f, 11.9f));
            Wall(map, new Vector3(3000.1f, 0, 10.1f), new Vector3(3000.9f, 0.9f, 10.9f));
            Wall(map, new Vector3(3011.1f, 0, 10.1f), new Vector3(3011.9f, 0.9f, 10.9f));
            return map;
        }

        private static void Wall(Map map, Vector3 min, Vector3 max)
        {
            MapComponent wall = new MapComponent(null);
            wall.MapComponentDescription.Weight = 1000;
            wall.MapComponentDescription.BoundingBox = new BoundingBox(min, max);
            Assert.True(map.Register(wall));
        }

        private static void Place(Map map, MapComponent walker, Vector3 position)
        {
            walker.MapComponentDescription.World = Matrix.CreateTranslation(position);
            walker.MapComponentDescription.BoundingBox = new BoundingBox(position - new Vector3(0.25f, 0, 0.25f), position + new Vector3(0.25f, 0.5f, 0.25f));
            Assert.True(map.Register(walker));
        }

        /// <summary>
        /// The track runs from the destination back to the cell next to the start, a cell at a time.
        /// </summary>
        private static void AssertTrack(List<Vector3> track, Vector3 start, Vector3 destination)
        {
            // The step is a unit vector from the destination toward the start. From 3001.5 to
            // 3009.5 the distance is 8, giving 3009.5, 3008.5, …, 3002.5: eight points, without
            // the start. This only fits straight tracks of whole cells.
            Vector3 step = Vector3.Normalize(start - destination);
            Assert.Equal(Enumerable.Range(0, (int)Vector3.Distance(start, destination)).Select(i => destination + i * step), track);
        }

        [Fact]
        public void TheTrackFinderLeadsAlongACorridorAndFromWhereverTheNextSearchStarts()
        {
            Map map = Corridor();
            MapComponent walker = new MapComponent(null);
            walker.MapComponentDescription.Weight = 1;
            WorkEventTrackFinder finder = new WorkEventTrackFinder();
            finder.UpdateComponent = walker;
            finder.Map = map;

            Place(map, walker, new Vector3(3001.5f, 0, 10.5f));
            finder.DestinationPosition = new Vector3(3009.5f, 0, 10.5f);
            finder.Execute();
            AssertTrack(finder.Track, new Vector3(3001.5f, 0, 10.5f), finder.DestinationPosition);

            // The next search goes to the map's first cell, the index of every cell back in a pool.
            Place(map, walker, new Vector3(3.5f, 0, 0.5f));
            finder.DestinationPosition = new Vector3(0.5f, 0, 0.5f);
            finder.Execute();
            AssertTrack(finder.Track, new Vector3(3.5f, 0, 0.5f), finder.DestinationPosition);
        }

        [Fact]
        public void TheTrackFollowerGoesOnFromTheWaypointItPasses()
        {
            // As with the finder's tracks, the test expects the list to be walked from its end.
            // The walker reaches (3,0,0) after 3 units, and the 1 unit left of 4 × 1 s carries it
            // toward (3,0,3), ending near (3,0,1).
            WorkEventTrackFollower follower = new WorkEventTrackFollower();
            follower.Track = new List<Vector3> { new Vector3(3, 0, 3), new Vector3(3, 0, 0) };
            follower.CurrentPosition = Vector3.Zero;
            follower.Speed = 4;
            follower.GameTime = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

            follower.Execute();

            Assert.True(Vector3.Distance(new Vector3(3, 0, 1), follower.NewPosition) < 0.2f, follower.NewPosition.ToString());
        }
    }
}
