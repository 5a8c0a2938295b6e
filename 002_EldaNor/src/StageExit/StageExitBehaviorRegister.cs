using Microsoft.Xna.Framework;

namespace EldaNor.StageExit {
    public class StageExitBehaviorRegister : StageExitBehavior
    {
        public override void Reset()
        {
            base.Reset();
            //Pick a random position and make sure its valid.

			Vector3 pos = Vector3.Zero;
            Data.StageService.GetRandomMapPosition(out pos);
			// The exit sits just above the ground plane regardless of the height returned.
			pos.Y = .02f;
			Data.StageExitComponent.MapComponentDescription.World.Translation = pos;
            Data.StageExitComponent.MapComponentDescription.BoundingBox.Min = Data.StageExitComponent.MapComponentDescription.World.Translation + Data.StageExitComponent.MapComponentDescription.MinOffset;
            Data.StageExitComponent.MapComponentDescription.BoundingBox.Max = Data.StageExitComponent.MapComponentDescription.World.Translation + Data.StageExitComponent.MapComponentDescription.MaxOffset;
            //Extend the boundingbox a little bit, so that the player can hit it from an angle
            Data.StageExitComponent.MapComponentDescription.BoundingBox.Max.Y = 1f;
            Data.Register.AddToQueue();
        }

        //Once registered on the map, the exit is shown and waits for the player.
        public override void RegisterComplete()
        {
            base.RegisterComplete();
            // A failed registration draws a new random spot with no retry limit.
            if (Data.Register.Success)
            {
                Data.StageExitComponent.WorldUpdate();
                Data.CurrentBehavior = Data.WaitForPlayerBehavior;
                Data.CurrentBehavior.Reset();
                // The dashboard is told only after the behavior switch, so the exit label appears
                // once the exit is waiting for the player.
                Data.DashboardService.ShowExit(Data.StageExitComponent);
            }
            //Try again!
            else Reset();
        }
    }
}
