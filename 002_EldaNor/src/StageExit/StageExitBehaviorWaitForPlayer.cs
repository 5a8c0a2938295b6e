using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;

using EldaNor.Player;
using EldaNor.GameScreen;
using EldaNor.Stage;

namespace EldaNor.StageExit
{
    /// <summary>
    /// Exit behavior that waits for a player to touch the exit, then replaces the current screen
    /// with credits, trial over, level up or the next stage.
    /// </summary>
    public class StageExitBehaviorWaitForPlayer : StageExitBehavior
    {
        /// <summary>
        /// Queues the first sleep event and the spawn sound. SleepComplete re-queues the sleep each
        /// time it ends, so the wait keeps repeating.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            Data.SleepManagerService.AddSleepEvent(Data.Sleep);
            Data.SpawnSound.AddToQueue();
        }


        /// <summary>
        /// Every PlayerComponent in the collision list runs the branch below. The loop does not
        /// stop after the first match.
        /// </summary>
        public override void CollisionComplete()
        {
            base.CollisionComplete();

            // look through all the entities to see who is standing on it.
            for (int i = 0; i < Data.Collision.MapComponents.Count; i++)
            {
                if (Data.Collision.MapComponents[i] is PlayerComponent)
                {
                    // Must not be null, because each comparison below calls Equals on it.
                    string nextStageName = Data.StageExitComponent.StageExitDescription.NextStageName;

                    // if the next stage is the credits..                     
                    if (nextStageName.Equals("Credits"))
                    {
                        // show the credits screen.
                        CreditsScreen creditsScreen = new CreditsScreen(Data.StageExitComponent.Game);

                        // slide the credits screen in from the right..
                        TransitionScreen transitionScreen = new TransitionScreen(
                            Data.StageExitComponent.Game, (GameScreen.GameScreen)Data.ScreenManagerService.CurrentScreen, creditsScreen);

                        // show the screen.
                        Data.ScreenManagerService.CurrentScreen = transitionScreen;


                        // GetService returns null if no IAudioEngineService is registered, and
                        // reading SoundBank would then throw.
                        IAudioEngineService audioService = (IAudioEngineService)Data.StageExitComponent.Game.Services.GetService(typeof(IAudioEngineService));


                        WorkEventSoundPlayBackground bgMusicEvent = new WorkEventSoundPlayBackground();
                        bgMusicEvent.ScreenManagerService = Data.ScreenManagerService;
                        bgMusicEvent.SoundBank = audioService.SoundBank;
                        bgMusicEvent.SoundName = "Spice and Skunk People Theme";
                        // The music event goes through the normal worker queue, so it plays after
                        // the screen swap above.
                        bgMusicEvent.AddToWorkQueueMethod = Worker.AddNormal;
                        bgMusicEvent.AddToQueue();
                    }
                    // or if we need to show the trial over..
                    else if(nextStageName.Equals("Matterhorn") && Data.StageService.StageDescription.StageNumber == 3 && Guide.IsTrialMode)
                    {
                        // show the trial over screen.
                        TrialOverScreen trialOverScreen = new TrialOverScreen(Data.StageExitComponent.Game);
                        // The trial branch never calls UpdateNextStage, so this is still the
                        // description of the stage just finished.
                        trialOverScreen.StageDescription = Data.StageService.StageDescription;
                        trialOverScreen.NextStageName = nextStageName;

                        // slide the trial over screen in from the right..
                        TransitionScreen transitionScreen = new TransitionScreen(
                            Data.StageExitComponent.Game, (GameScreen.GameScreen)Data.ScreenManagerService.CurrentScreen, trialOverScreen);

                        // show the screen.
                        Data.ScreenManagerService.CurrentScreen = transitionScreen;
                    }
                    else
                    {
                        // Picks the team the player is not on. Its points are spent at random
                        // here, with no screen.
                        LevelUpDescription levelUp = null;
                        if (Data.StageService.StageDescription.PlayerOnSpiceTeam)
                        {
                            levelUp = Data.StageService.StageDescription.SkunkTeamDescription.LevelUpDescription;
                        }
                        else
                        {
                            levelUp = Data.StageService.StageDescription.SpiceTeamDescription.LevelUpDescription;
                        }

                        // give the user a bonus of 2 points..
                        levelUp.PointsRemaining += 2;
                        // Fiji gets one more point, so that team gets 3 new points instead of 2.
                        if (nextStageName.Equals("Fiji"))
                        {
                            levelUp.PointsRemaining++;
                        }


                        // randomly spread the points over health, damage and run speed..
                        Random random = new Random();
                        // Any points left from before are spent too. For example, 1 left over plus
                        // 2 new gives 3 draws. The bound stays fixed because the body never
                        // changes PointsRemaining.
                        for (int j = 0; j < levelUp.PointsRemaining; j++)
                        {
                            // Next(3) returns 0, 1 or 2, so exactly one stat goes up per draw. A
                            // new Random is seeded from the clock, so two made close together can
                            // give the same draws.
                            int rand = random.Next(3);

                            if (rand == 0)
                            {
                                levelUp.HealthIndex++;
                            }
                            else if (rand == 1)
                            {
                                levelUp.DamageIndex++;
                            }
                            else if (rand == 2)
                            {
                                levelUp.RunSpeedIndex++;
                            }
                        }

                        // make sure that there are no points remaining..
                        levelUp.PointsRemaining = 0;


                        // Uses the number of the stage being left, before UpdateNextStage runs.
                        switch (Data.StageService.StageDescription.StageNumber)
                        {
                            // after these stages we show the level up screen..
                            case 2:                           
                            case 4:
                            case 5:
                                // now we also need to update the other group.
                                if (!Data.StageService.StageDescription.PlayerOnSpiceTeam)
                                {
                                    // The condition is the reverse of the one above, so this is
                                    // the player's own team. Its 2 points are left in
                                    // PointsRemaining for the level-up screen to spend.
                                    levelUp = Data.StageService.StageDescription.SkunkTeamDescription.LevelUpDescription;
                                }
                                else
                                {
                                    levelUp = Data.StageService.StageDescription.SpiceTeamDescription.LevelUpDescription;
                                }

                                // give the user a bonus of 2 points..
                                levelUp.PointsRemaining += 2;

                                // show the level up screen..            
                                LevelUpScreen levelUpScreen = new LevelUpScreen(
                                    Data.StageExitComponent.Game, Data.StageService.StageDescription, nextStageName);

                                // slide the level up screen in from the right..
                                TransitionScreen levelUpTransitionScreen = new TransitionScreen(
                                    Data.StageExitComponent.Game, (GameScreen.GameScreen)Data.ScreenManagerService.CurrentScreen, levelUpScreen);

                                // show the screen.
                                Data.ScreenManagerService.CurrentScreen = levelUpTransitionScreen;
                                // Moves on to the next map component and skips the next-stage
                                // update below. The level-up screen is given nextStageName
                                // instead.
                                continue;
                        }

                        // update the game description to reflect the next stage..
                       StageDescription stageDescription = Data.StageService.StageDescription;
                       // The next-stage name is applied before the description is given to the
                       // screen manager and the StageScreen is built.
                       stageDescription.UpdateNextStage(nextStageName);
                       Data.ScreenManagerService.GameDescription = stageDescription;

                       // show the next stage
                       StageScreen stageScreen = new StageScreen(Data.StageExitComponent.Game);

                       // slide the stage screen in from the right..
                       TransitionScreen transitionScreen = new TransitionScreen(
                           Data.StageExitComponent.Game, (GameScreen.GameScreen)Data.ScreenManagerService.CurrentScreen, stageScreen);

                       // show the screen.
                       Data.ScreenManagerService.CurrentScreen = transitionScreen;
                    }
                }
            }         
        }

        /// <summary>
        /// Puts the sleep back in the queue so the exit keeps checking while it waits.
        /// </summary>
        public override void SleepComplete()
        {
            base.SleepComplete();

            Data.SleepManagerService.AddSleepEvent(Data.Sleep);
        }
    }
}
