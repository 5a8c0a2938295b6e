/*
 * Makes a grunt run to a power-up. It finds a track to the power-up at ground level, then repeats
 * a follow step and a translate until the applied position equals the track's first point or a
 * move fails. In either case it hands over to the flush behavior, with search as the next
 * behavior.
 */
namespace EldaNor.Grunt {
    public class GruntBehaviorRunToPowerUp : GruntBehavior {

        public override void Reset() {
            base.Reset();
            // The destination is flattened to Y = 0 before the track search is queued.
            Data.PowerUpLocation.Y = 0;
            Data.TrackFinder.DestinationPosition = Data.PowerUpLocation;
            Data.TrackFinder.AddToQueue();
        }

        public override void TrackFinderComplete() {
            base.TrackFinderComplete();
            Data.TrackFollower.Track = Data.TrackFinder.Track;
            Data.TrackFollower.GameTime = Data.ScreenManagerService.UpdateTime;
            Data.TrackFollower.Speed = Data.RunSpeed;
            Data.TrackFollower.CurrentPosition = Data.Grunt.MapComponentDescription.World.Translation;
            Data.TrackFollower.AddToQueue();
            // The run animation is assigned only when it is not already current.
            if (Data.Grunt.CurrentAnimation != Data.Run) {
                Data.Grunt.CurrentAnimation = Data.Run;
            }
        }

        public override void TrackFollowerComplete() {
            base.TrackFollowerComplete();            
            Data.Translate.NewPosition = Data.TrackFollower.NewPosition;
            Data.Translate.AddToQueue();    
        }

        public override void TranslateComplete() {
            base.TranslateComplete();
            // Reaching Track[0] counts as arrival, and a failed translate also ends the run; both
            // paths go through flush to search.
            if (Data.Translate.NewPosition.Equals(Data.TrackFollower.Track[0]) == false) {
                if (Data.Translate.Success) {
                    Data.Grunt.WorldUpdate();
                    // After a successful move the world matrix is refreshed, and the follower
                    // restarts from the new translation with the latest update time.
                    Data.TrackFollower.GameTime = Data.ScreenManagerService.UpdateTime;
                    Data.TrackFollower.CurrentPosition = Data.Grunt.MapComponentDescription.World.Translation;
                    Data.TrackFollower.AddToQueue();
                }
                else {
                    Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
                    Data.CurrentBehavior = Data.FlushBehavior;
                    Data.CurrentBehavior.Reset();
                }
            }
            else {
                Data.FlushBehavior.NextBehavior = Data.SearchBehavior;
                Data.CurrentBehavior = Data.FlushBehavior;
                Data.CurrentBehavior.Reset();
            }
        }
    }
}
