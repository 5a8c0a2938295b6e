/*
 * Draws the game's heads-up overlay: a health bar over each bound component, the player's own bar,
 * a target reticle, an exit label, power-up and order text, and a transition image while no player
 * service is set. It also counts living units per team, and when a decrement brings either team to
 * zero it adds the stage exit component to the current screen and calls every stage-complete
 * listener, once. Input and screen-position calculations run as work events; the constructor binds
 * each event's complete state to a method on an adapter that shares one DashboardBehaviorData with
 * the normal, target and flush behaviors. The component registers itself as IDashboardService and
 * removes that registration on Dispose.
 */
using System;
using System.Collections.Generic;

using Integrity.Component;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using EldaNor.CommonDescription;
using Integrity.Screen;
using EldaNor.Player;
using Integrity.Work;
using EldaNor.StageExit;
using Integrity.Utils;
using EldaNor.Stage;

namespace EldaNor.Dashboard
{

    public class DashboardComponent : DrawComponent, IDashboardService
    {
        /// <summary>
        /// Reused for every bar outline; Draw copies each bar's alpha into it so an outline fades
        /// along with its bar.
        /// </summary>
        private Color outlineColor = Color.Black;
        /// <summary>
        /// State shared by the adapter and all three behaviors, including which behavior is
        /// current.
        /// </summary>
        DashboardBehaviorData behaviorData;
        DashboardBehaviorAdapter adapter;
        SpriteBatch spriteBatch;

        public Texture2D TargetReticleSpice;
        public Texture2D TargetReticleSkunk;
        public bool DisplayTargetReticle;
        public Vector2 TargetReticlePosition;
        Texture2D HealthBar;
        Rectangle HealthBarRectangle;
        Rectangle outlineRectangle;
        Color HealthBarColor;

        /// <summary>
        /// Shown while powerUpCount is above zero.
        /// </summary>
        string powerUpString = "";

        int spiceTeamCount;
        int skunkTeamCount;
        /// <summary>
        /// Per-team order flag: true is shown as "Order: Heal", false as "Order: Fight".
        /// </summary>
        bool spiceTeamOrder;
        bool skunkTeamOrder;

        Vector2 scorePosition;

        string orderString = "";
        Vector2 orderPosition;

        /// <summary>
        /// One screen-position calculation per component passed to AddHealthBinding; Draw walks all
        /// of them each frame.
        /// </summary>
        List<WorkEventHealthBarCalc> healthBarBindings;

        /// <summary>
        /// Counted down once per Draw, so PowerUpName shows its text for 100 draws.
        /// </summary>
        int powerUpCount;
        Vector2 powerUpLocation;

        MapComponent stageExitComponent;
        /// <summary>
        /// Keeps the exit and the listener calls in DecrementTeamCount to a single time.
        /// </summary>
        bool exitShown;

        Texture2D transitionTexture;
        Rectangle transitionRec;

        /// <summary>
        /// Every component passed to AddHealthBinding; VisibleComponents returns this list itself,
        /// not a copy.
        /// </summary>
        List<MapComponent> visibleComponents;

        public DashboardDescription DashboardDescription
        {
            get
            {
                return (DashboardDescription)this.Description;
            }
        }

        List<StateChange> stageCompleteListeners;

        /// <summary>
        /// Replaces the exit component and queues the calculation of its screen position; Draw
        /// labels it "Exit" once that position is no longer zero.
        /// </summary>
        public void ShowExit(MapComponent sec)
        {
            this.stageExitComponent = sec;
            behaviorData.CalcStageExit.Component = sec;
            behaviorData.CalcStageExit.AddToQueue();
        }

        /// <summary>
        /// Re-applies the stored order for the player's team so the order text matches that team.
        /// </summary>
        public void SetPlayerService(IPlayerService ps)
        {
            behaviorData.PlayerService = ps;
            SetTeamOrder(ps.PlayerDescription.TeamId, GetTeamOrder(ps.PlayerDescription.TeamId));
        }

        /// <summary>
        /// Any team id other than TEAM_SKUNK sets the spice flag; the text shown follows the order
        /// of the latest call.
        /// </summary>
        public void SetTeamOrder(int teamId, bool order)
        {
            if(teamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                this.skunkTeamOrder = order;
            }
            else
            {
                this.spiceTeamOrder = order;
            }

            if (order)
            {
                orderString = "Order: Heal";
            }
            else
            {
                orderString = "Order: Fight";
            }
        }

        /// <summary>
        /// Ids other than TEAM_SKUNK read the spice flag.
        /// </summary>
        public bool GetTeamOrder(int teamId)
        {
            if(teamId == CommonDescription.CommonDescription.TEAM_SKUNK)
            {
                return skunkTeamOrder;
            }

            return spiceTeamOrder;
        }

        public void AddStageCompleteListener(StateChange sc)
        {
            stageCompleteListeners.Add(sc);
        }

        /// <summary>
        /// The input, camera and transform batcher services are read right away, so they must
        /// already be registered with the game.
        /// </summary>
        public DashboardComponent(Game g) : base(g)
        {
            stageCompleteListeners = new List<StateChange>(50);

            this.DrawOrder = int.MaxValue;
            this.UpdateCount = 1;
            this.Description = new DashboardDescription();

            visibleComponents = new List<MapComponent>(100);

            behaviorData = new DashboardBehaviorData();
            behaviorData.InputService = (IInputService)g.Services.GetService(typeof(IInputService));

            behaviorData.CalcPlayerTargetPosition = new WorkEventCalcScreenPosition();
            ICameraService camserv = (ICameraService)g.Services.GetService(typeof(ICameraService));
            behaviorData.CalcPlayerTargetPosition.CameraDescription = camserv.UpdateDescription;
            behaviorData.CalcPlayerTargetPosition.Viewport = g.GraphicsDevice.Viewport;
            ITransformBatcherService tbserv = (ITransformBatcherService)g.Services.GetService(typeof(ITransformBatcherService));
            // Only the player target calculation goes through the transform batcher; the other
            // calculations and sounds use Worker.AddNormal.
            behaviorData.CalcPlayerTargetPosition.AddToWorkQueueMethod = tbserv.TransformBatch.AddWorkRequest;
            behaviorData.CalcPlayerTargetPosition.UpdateComponent = this;

            behaviorData.RightTrigger = new WorkEvent();
            behaviorData.RightTrigger.UpdateComponent = this;
            // Right trigger and D-pad events wait in the input service's own queues.
            behaviorData.RightTrigger.AddToWorkQueueMethod = behaviorData.InputService.RightTriggerQueue;

            behaviorData.DPad = new WorkEvent();
            behaviorData.DPad.UpdateComponent = this;
            behaviorData.DPad.AddToWorkQueueMethod = behaviorData.InputService.DPadQueue;

            behaviorData.TargetBehavior = new DashboardBehaviorTarget();
            behaviorData.TargetBehavior.Data = behaviorData;

            behaviorData.NormalBehavior = new DashboardBehaviorNormal();
            behaviorData.NormalBehavior.Data = behaviorData;
            behaviorData.CurrentBehavior = behaviorData.NormalBehavior;

            behaviorData.FlushBehavior = new DashboardBehaviorFlush();
            behaviorData.FlushBehavior.Data = behaviorData;

            behaviorData.Dashboard = this;

            behaviorData.CalcScreenBatch = new WorkEventSwapBatch();
            behaviorData.CalcScreenBatch.UpdateComponent = this;
            behaviorData.CalcScreenBatch.AddToWorkQueueMethod = Worker.AddNormal;

            behaviorData.CalcStageExit = new WorkEventStageExitCalc();
            behaviorData.CalcStageExit.UpdateComponent = this;
            behaviorData.CalcStageExit.AddToWorkQueueMethod = Worker.AddNormal;
            behaviorData.CalcStageExit.CameraDescription = camserv.UpdateDescription;
            behaviorData.CalcStageExit.Viewport = g.GraphicsDevice.Viewport;

            behaviorData.HealSound = new WorkEventSoundPlay();
            behaviorData.HealSound.SoundName = "Heal";
            behaviorData.HealSound.AddToWorkQueueMethod = Worker.AddNormal;

            behaviorData.FightSound = new WorkEventSoundPlay();
            behaviorData.FightSound.SoundName = "Fight";
            behaviorData.FightSound.AddToWorkQueueMethod = Worker.AddNormal;

            adapter = new DashboardBehaviorAdapter();
            adapter.Data = behaviorData;

            // Each binding fires an adapter method when its event reaches COMPLETE_STATE; the
            // adapter reads the same behaviorData as the behaviors.
            stateController.RegisterState(behaviorData.RightTrigger.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.RightTrigger));
            stateController.RegisterState(behaviorData.DPad.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.DPad));
            stateController.RegisterState(behaviorData.CalcPlayerTargetPosition.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.CalcPlayerTargetPosition));
            stateController.RegisterState(behaviorData.CalcScreenBatch.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.CalcScreenBatch));
            stateController.RegisterState(behaviorData.CalcStageExit.StateEntity, new StateEntityBinding(WorkState.COMPLETE_STATE, adapter.CalcStageExit));

            // The normal behavior becomes current above and is reset only after every binding is
            // registered.
            behaviorData.CurrentBehavior.Reset();

            spriteBatch = new SpriteBatch(g.GraphicsDevice);

            // Layout from the title safe area: with an area at X 64 and height 648, the bar sits
            // at X 74 and Y 648 - 20 - 10 = 618, power-up text at Y 568, order text at the area's
            // top-left and score text 100 below it.
            var leftOff = 10;
            var fromBottom = 10;
            HealthBarRectangle.Height = 20;                           

            var tsa = g.GraphicsDevice.Viewport.TitleSafeArea;
            HealthBarRectangle.X = tsa.X + leftOff;
            HealthBarRectangle.Y = tsa.Height - HealthBarRectangle.Height - fromBottom;

            powerUpLocation.X = HealthBarRectangle.X;
            powerUpLocation.Y = HealthBarRectangle.Y - 50;       

            orderPosition.X = tsa.X;
            orderPosition.Y = tsa.Y;

            scorePosition.X = tsa.X;
            scorePosition.Y = tsa.Y + 100;            

            g.Services.AddService(typeof(IDashboardService), this);
            healthBarBindings = new List<WorkEventHealthBarCalc>();

            // Queued once here; health bar calculations added later are handed to this batch
            // through AddWorkRequest.
            behaviorData.CalcScreenBatch.AddToQueue();

            transitionTexture = Game.Content.Load<Texture2D>("TransitionScreen");
            transitionRec.X = 0;
            transitionRec.Y = 0;
            transitionRec.Width = 1280;
            transitionRec.Height = 720;

            // A default exit component, so DecrementTeamCount has one to add even when ShowExit is
            // never called.
            stageExitComponent = new StageExitComponent(Game);
        }

        public override void Dispose()
        {
            base.Dispose();
            spriteBatch.Dispose();
            Game.Services.RemoveService(typeof(IDashboardService));
        }

        /// <summary>
        /// Living units of both teams together.
        /// </summary>
        public int Count
        {
            get
            {
                return skunkTeamCount + spiceTeamCount;
            }
        }

        /// <summary>
        /// Ids other than TEAM_SPICE are counted as skunk.
        /// </summary>
        public void IncrementTeamCount(int teamId)
        {
            if(teamId == CommonDescription.CommonDescription.TEAM_SPICE)
            {
                spiceTeamCount++;
            }
            else
            {
                skunkTeamCount++;
            }
        }

        public void DecrementTeamCount(int teamId)
        {
            if (teamId == CommonDescription.CommonDescription.TEAM_SPICE)
            {
                spiceTeamCount--;
            }
            else
            {
                skunkTeamCount--;
            }

            // Only a decrement triggers this: with spice at 1 and skunk at 3, decrementing spice
            // gives 0, so the exit is added and listeners run; later decrements skip it because
            // exitShown is set.
            if(spiceTeamCount == 0 || skunkTeamCount == 0)
            {
                if(!exitShown)
                {
                    exitShown = true;
                    // The exit is set up from the dashboard description and added to whichever
                    // screen is current at that moment.
                    stageExitComponent.Initialize(DashboardDescription.StageExitDescription);
                    IScreenManagerService scrserv = (IScreenManagerService)Game.Services.GetService(typeof(IScreenManagerService));
                    scrserv.CurrentScreen.Add(stageExitComponent);

                    for (int i = 0; i < stageCompleteListeners.Count; i++)
                    {
                        stageCompleteListeners[i].Invoke();
                    }
                }
            }       
        }

        public int GetTeamCount(int teamId)
        {
            if(teamId == CommonDescription.CommonDescription.TEAM_SPICE)
            {
                return spiceTeamCount;
            }
            return skunkTeamCount;
        }

        /// <summary>
        /// The world position is taken from the component's translation at the time of the call,
        /// and the calculation is fed into the screen batch.
        /// </summary>
        public void AddHealthBinding(MapComponent mc)
        {
            ICameraService camserv = (ICameraService)Game.Services.GetService(typeof(ICameraService));

            var hbwe = new WorkEventHealthBarCalc();
            hbwe.Component = mc;
            hbwe.CameraDescription = camserv.UpdateDescription;
            hbwe.Viewport = Game.GraphicsDevice.Viewport;
            hbwe.WorldPosition = mc.MapComponentDescription.World.Translation;

            hbwe.AddToWorkQueueMethod = this.behaviorData.CalcScreenBatch.AddWorkRequest;
            hbwe.AddToQueue();
            healthBarBindings.Add(hbwe);
            visibleComponents.Add(mc);
        }

        public void RemoveHealthBinding(MapComponent mc)
        {
            throw new Exception("not implemented yet");
        }

        public List<MapComponent> VisibleComponents()
        {
            return visibleComponents;
        }

        public void PowerUpName(string name)
        {
            powerUpString = name;
            powerUpCount = 100;
        }

        /// <summary>
        /// Textures and the stage and audio services are read here; queuing the trigger and D-pad
        /// events starts input handling.
        /// </summary>
        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);
            TargetReticleSpice = Game.Content.Load<Texture2D>(DashboardDescription.TargetReticleSpiceTextureName);
            TargetReticleSkunk = Game.Content.Load<Texture2D>(DashboardDescription.TargetReticleSkunkTextureName);
            HealthBar = Game.Content.Load<Texture2D>("Health");
            behaviorData.StageService = (IStageService)Game.Services.GetService(typeof(IStageService));
            behaviorData.RightTrigger.AddToQueue();
            behaviorData.DPad.AddToQueue();

            var aservice = (IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService));
            behaviorData.HealSound.SoundBank = aservice.SoundBank;
            behaviorData.FightSound.SoundBank = aservice.SoundBank;
        }

        /// <summary>
        /// Bar width in pixels is Smell truncated to int, so 87.6 gives 87; while no player service
        /// is set, the last width and color stay.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if(behaviorData.PlayerService != null)
            {
                HealthBarRectangle.Width = (int)behaviorData.PlayerService.PlayerDescription.Smell;

                if(behaviorData.PlayerService.PlayerDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
                {
                    HealthBarColor = Color.LightGreen;
                }
                else
                {
                    HealthBarColor = Color.Red;
                }
            }
        }

        public override void Draw()
        {
            base.Draw();

            // Depth testing is off for the 2D pass and restored to the default after End.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            
            spriteBatch.Begin();

            for (int i = 0; i < healthBarBindings.Count; i++)
            {
                var hbb = healthBarBindings[i];

                // A bar is drawn only when its component is in the camera frustum and its color is
                // not fully transparent.
                if(hbb.Component.InCameraFrustum
                    && hbb.Color.A > 0)
                {
                    // The outline is 2 pixels larger on each side: a 40 by 6 bar at (100, 50) gets
                    // a 44 by 10 outline at (98, 48), drawn first so the bar covers its middle.
                    outlineRectangle.X = hbb.DrawRectangle.X - 2;
                    outlineRectangle.Y = hbb.DrawRectangle.Y - 2;
                    outlineRectangle.Width = hbb.DrawRectangle.Width + 4;
                    outlineRectangle.Height = hbb.DrawRectangle.Height + 4;

                    outlineColor.A = hbb.Color.A;

                    spriteBatch.Draw(HealthBar, outlineRectangle, outlineColor);
                    spriteBatch.Draw(HealthBar, hbb.DrawRectangle, hbb.Color);
                }
            }

            // Needs a player service whenever the reticle is shown, since the team id picks the
            // texture.
            if (DisplayTargetReticle)
            {
                if(behaviorData.PlayerService.PlayerDescription.TeamId == CommonDescription.CommonDescription.TEAM_SKUNK)
                {
                    spriteBatch.Draw(TargetReticleSkunk, TargetReticlePosition, Color.White);
                }
                else
                {
                    spriteBatch.Draw(TargetReticleSpice, TargetReticlePosition, Color.White);
                }
            }

            // A draw position of exactly zero is treated as not yet calculated, so no label is
            // drawn.
            if (stageExitComponent != null
                && behaviorData.CalcStageExit.DrawPosition != Vector2.Zero
                && stageExitComponent.InCameraFrustum)
            {
                spriteBatch.DrawString(GameScreen.GameScreen.Font14pt, "Exit", behaviorData.CalcStageExit.DrawPosition, behaviorData.CalcStageExit.Color);
            }

            if(powerUpCount > 0)
            {
                powerUpCount--;
                spriteBatch.DrawString(GameScreen.GameScreen.Font14pt, powerUpString, powerUpLocation, Color.White);
            }

            outlineRectangle.X = HealthBarRectangle.X - 2;
            outlineRectangle.Y = HealthBarRectangle.Y - 2;
            outlineRectangle.Width = HealthBarRectangle.Width + 4;
            outlineRectangle.Height = HealthBarRectangle.Height + 4;
            spriteBatch.Draw(HealthBar, outlineRectangle, Color.Black);
            spriteBatch.Draw(HealthBar, HealthBarRectangle, HealthBarColor);

            // Drawn after the bars and before the order text, so it covers the bars but leaves the
            // order text visible.
            if(this.behaviorData.PlayerService == null)
            {
                spriteBatch.Draw(transitionTexture, transitionRec, Color.White);
            }
         
            spriteBatch.DrawString(GameScreen.GameScreen.Font14pt, orderString, orderPosition, Color.White);            
          
            spriteBatch.End();
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
    }
}
