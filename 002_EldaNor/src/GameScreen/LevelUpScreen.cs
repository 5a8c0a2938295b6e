/*
 * Runs the between-stage level-up menu, where the player spends points on three tracks of nine
 * upgrades (health, damage, speed) and then continues to the next stage. The constructor picks the
 * team's LevelUpDescription, builds the rows, marks the entries already bought, lays out positions
 * and prepares sounds. The first Update attaches an input listener whose callbacks move a
 * row/column cursor and toggle entries. rowIndex runs from 0 to rows.Count, where rows.Count is
 * the Exit line, and columnIndex is kept when changing rows. Choosing Exit writes each track's
 * contiguous bought count back to the description and transitions to a new StageScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Integrity.Component;
using Microsoft.Xna.Framework.Graphics;
using Integrity.Screen;
using Microsoft.Xna.Framework.Input;
using Integrity.Work;
using EldaNor.Stage;

namespace EldaNor.GameScreen
{
    public class LevelUpScreen : GameScreen, InputObserver
    {
        private IInputService inputService;

        private InputListener inputListener;
        
        private GamePadDPad prevDPad;

        /// <summary>
        /// Health, Damage and Speed in that order; AButtonPress and the marking loops index them as
        /// 0, 1 and 2.
        /// </summary>
        private List<LevelUpRow> rows;
        
        private Texture2D levelUpEntryGraphicNormal;

        private Texture2D levelUpEntryGraphicPlus;
        
        private Texture2D levelUpEntryGraphicSelected;
        
        /// <summary>
        /// Stick reading from the previous callback, used for edge detection on both axes.
        /// </summary>
        private Vector2 prevLeftStick = Vector2.Zero;

        private Vector2 startRowPos;

        private Texture2D shadowTexture;

        private Rectangle windowRec;

        private Vector2 cellDescriptionPos;

        private Rectangle aButtonRec;
        
        private Vector2 selectPos;

        private WorkEventSoundPlay selectSound;

        private WorkEventSoundPlay nextMenuSound;

        /// <summary>
        /// 0 to rows.Count-1 selects a track; rows.Count selects Exit.
        /// </summary>
        private int rowIndex;

        /// <summary>
        /// Column within the current track; shared by all rows, so moving up or down keeps the same
        /// column.
        /// </summary>
        private int columnIndex;

        /// <summary>
        /// Progress for the player's team: read to mark bought entries and to show and spend
        /// points, and written back on Exit.
        /// </summary>
        private LevelUpDescription lud;

        /// <summary>
        /// Stage description that is advanced to the next stage and handed to the screen manager on
        /// Exit.
        /// </summary>
        private StageDescription sd;

        private string nextStageName;

        public LevelUpScreen(Game g, StageDescription stageDescription, string nextStageName) : base(g)
        {
            // Spice team players use the Spice team's progress; every other player uses the Skunk
            // team's.
            if (stageDescription.PlayerOnSpiceTeam == true)
            {
                this.lud = stageDescription.SpiceTeamDescription.LevelUpDescription;
            }
            else
            {
                this.lud = stageDescription.SkunkTeamDescription.LevelUpDescription;
            }

            this.sd = stageDescription;

            this.nextStageName = nextStageName;
            
            this.rows = new List<LevelUpRow>();

            int centerX = (this.Game.GraphicsDevice.Viewport.X +   this.Game.GraphicsDevice.Viewport.Width) / 2;

            int centerY = (this.Game.GraphicsDevice.Viewport.Y + this.Game.GraphicsDevice.Viewport.Height) / 2;

            // The shadow and border window cover the whole title texture from the top-left corner.
            this.windowRec.Width = this.titleTexture.Width;

            this.windowRec.Height = this.titleTexture.Height;

            this.windowRec.X = 0;
            
            this.windowRec.Y = 0;

            this.levelUpEntryGraphicNormal = g.Content.Load<Texture2D>("LevelUpEntryNormal");

            this.levelUpEntryGraphicPlus = g.Content.Load<Texture2D>("LevelUpEntryPlus");

            this.levelUpEntryGraphicSelected = g.Content.Load<Texture2D>("LevelUpEntrySelected");

            this.borderTexture = this.Game.Content.Load<Texture2D>("Border");

            this.shadowTexture = this.Game.Content.Load<Texture2D>("DarkBox");

            // Its HealthIndex becomes the Health row's ProgressIndex; marking of bought entries
            // below reads lud instead.
            LevelUpDescription levelUpDescription = LevelUpDescription.Instance();

            // Each track gets nine entries, and every third one (indices 2, 5 and 8) is an
            // IsSpecialEntry drawn with the plus texture.
            LevelUpRow row = new LevelUpRow();

            row.ProgressIndex = levelUpDescription.HealthIndex;

            row.Name = "Health";
            
            row.Entries = new List<LevelUpEntry>();
            
            LevelUpEntry cell = new LevelUpEntry();
            
            cell.Description = "+ 5% Health";
            
            row.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 10% Health";

            row.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.IsSpecialEntry = true;

            cell.Description = "+ 20% Health";

            row.Entries.Add(cell);   

            cell = new LevelUpEntry();

            cell.Description = "+ 25% Health";

            row.Entries.Add(cell);
            
            cell = new LevelUpEntry();

            cell.Description = "+ 30% Health";

            row.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.IsSpecialEntry = true;

            cell.Description = "+ 40% Health";

            row.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 45% Health";

            row.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 50% Health";

            row.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.IsSpecialEntry = true;

            cell.Description = "+ 60% Health";

            row.Entries.Add(cell);

            this.rows.Add(row);

            LevelUpRow secondRow = new LevelUpRow();

            secondRow.Name = "Damage";

            secondRow.Entries = new List<LevelUpEntry>();

            cell = new LevelUpEntry();

            cell.Description = "+ 5% Damage";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 10% Damage";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.IsSpecialEntry = true;

            cell.Description = "Scent Rocket";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 15% Damage";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 20% Damage";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();
            cell.Description = "30% Damage";
            cell.IsSpecialEntry = true;

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 35% Damage";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 40% Damage";

            secondRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "Scent Nuke";

            cell.IsSpecialEntry = true;

            secondRow.Entries.Add(cell);

            this.rows.Add(secondRow);

            LevelUpRow thirdRow = new LevelUpRow();

            thirdRow.Name = "Speed";

            thirdRow.Entries = new List<LevelUpEntry>();

            cell = new LevelUpEntry();

            cell.Description = "+ 5% Speed";

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 10% Speed";

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 20% Speed";

            cell.IsSpecialEntry = true;

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 25% Speed";

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 30% Speed";

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 40% Speed";

            cell.IsSpecialEntry = true;

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 45% Speed";

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 50% Speed";

            thirdRow.Entries.Add(cell);

            cell = new LevelUpEntry();

            cell.Description = "+ 60% Speed";

            cell.IsSpecialEntry = true;

            thirdRow.Entries.Add(cell);

            this.rows.Add(thirdRow);

            this.spriteBatch = new SpriteBatch(g.GraphicsDevice);

            this.startRowPos = new Vector2();

            Font24pt.MeasureString("Level Up");

            // The heading and rows start 40 pixels in and 70 down from the title-safe area.
            this.startRowPos.X = this.Game.GraphicsDevice.Viewport.TitleSafeArea.X + 40;

            this.startRowPos.Y = this.Game.GraphicsDevice.Viewport.TitleSafeArea.Y + 70;

            this.cellDescriptionPos.X = this.startRowPos.X + 400;

            this.cellDescriptionPos.Y = 0;

            // The A icon is a third of its texture size and sits 5 pixels inside the bottom-left
            // of the title-safe area, with the Select label 3 pixels right of and above it.
            this.aButtonRec.Width = this.aButtonTexture.Width / 3;

            this.aButtonRec.Height = this.aButtonTexture.Height / 3;

            this.aButtonRec.X = g.GraphicsDevice.Viewport.TitleSafeArea.X + 5;

            this.aButtonRec.Y = g.GraphicsDevice.Viewport.TitleSafeArea.Y + g.GraphicsDevice.Viewport.TitleSafeArea.Height - this.aButtonRec.Height - 5;

            this.selectPos.X = this.aButtonRec.X + this.aButtonRec.Width + 3;

            this.selectPos.Y = this.aButtonRec.Y - 3;

            // Marks the first HealthIndex entries as bought on an earlier visit, capped at the row
            // length, so an index of 12 marks all nine and 0 marks none.
            for (int i = 0; i < this.lud.HealthIndex; i++)
            {
                if (i < this.rows[0].Entries.Count)
                {
                    this.rows[0].Entries[i].IsOriginallySelected = true;
                }
            }

            // Row 1 is Damage, so it takes DamageIndex; row 2 (Speed) takes RunSpeedIndex below.
            for (int i = 0; i < this.lud.DamageIndex; i++)
            {
                if (i < this.rows[1].Entries.Count)
                {
                    this.rows[1].Entries[i].IsOriginallySelected = true;
                }
            }

            for (int i = 0; i < this.lud.RunSpeedIndex; i++)
            {
                if (i < this.rows[2].Entries.Count)
                {
                    this.rows[2].Entries[i].IsOriginallySelected = true;
                }
            }

            // The two sound events are built once and queued again on each use; the background
            // track is queued right away.
            IAudioEngineService audioEngineService = (IAudioEngineService)this.Game.Services.GetService(typeof(IAudioEngineService));

            this.selectSound = new WorkEventSoundPlay();

            this.selectSound.SoundBank = audioEngineService.SoundBank;

            this.selectSound.SoundName = "Select";

            this.selectSound.AddToWorkQueueMethod = Worker.AddNormal;

            this.nextMenuSound = new WorkEventSoundPlay();

            this.nextMenuSound.SoundBank = audioEngineService.SoundBank;

            this.nextMenuSound.SoundName = "Next Menu";

            this.nextMenuSound.AddToWorkQueueMethod = Worker.AddNormal;

            WorkEventSoundPlayBackground soundBackgroundEvent = new WorkEventSoundPlayBackground();

            soundBackgroundEvent.ScreenManagerService = this.screenManagerService;
            
            soundBackgroundEvent.SoundBank = audioEngineService.SoundBank;

            soundBackgroundEvent.SoundName = "Nightwatch";

            soundBackgroundEvent.AddToWorkQueueMethod = Worker.AddNormal;

            soundBackgroundEvent.AddToQueue();
        }

        /// <summary>
        /// Update the menu based on the current input state.
        /// </summary>
        public override void Update()
        {
            // Always call the base class function to
            // handle the out-going transition (if any).
            base.Update();

            // The listener is attached on the first Update and bound to whatever IInputService is
            // registered then; the null check stops a second one being added.
            if (this.inputService == null)
            {
                this.inputService = (IInputService)this.Game.Services.GetService(typeof(IInputService));

                this.inputListener = new InputListener(this.Game, this);

                this.Add(this.inputListener);
            }
        }

        /// <summary>
        /// Draw the menu to the screen.
        /// </summary>
        public override void Draw()
        {
            // Always call the base class function to
            // handle the screen transition.
            base.Draw();

            // Start the sprite batch and draw the
            // background texture.
            this.spriteBatch.Begin();

            this.spriteBatch.Draw(this.titleTexture, new Vector2(0, 0), Color.White);

            this.spriteBatch.Draw(this.shadowTexture, this.windowRec, Color.White);

            this.spriteBatch.Draw(this.borderTexture, this.windowRec, Color.White);
            
            this.spriteBatch.DrawString(GameScreen.Font24pt,"Level Up",this.startRowPos,Color.White);

            // The points line sits 75 pixels below and 200 right of the heading.
            Vector2 pointsPos = this.startRowPos;

            pointsPos.Y = pointsPos.Y + 75;

            pointsPos.X = pointsPos.X + 200;

            this.spriteBatch.DrawString(GameScreen.Font18pt, "Points Remaining:  " + this.lud.PointsRemaining, pointsPos, Color.White);

            // Tracks start 175 pixels below the heading and are 75 apart; with three tracks, Exit
            // lands 175 + 3 × 75 = 400 below it.
            Vector2 rowPos = this.startRowPos;
            
            rowPos.Y = rowPos.Y + 175;

            for (int i = 0; i < this.rows.Count; i++)
            {
                LevelUpRow row = this.rows[i];

                // IsSelected is recomputed every frame from rowIndex and serves only as a drawing
                // flag.
                if (i == this.rowIndex)
                {
                    row.IsSelected = true;
                }
                else
                {
                    row.IsSelected = false;
                }

                if (row.IsSelected == true)
                {
                    this.spriteBatch.DrawString(GameScreen.Font18pt,row.Name,rowPos,Color.White);
                }
                else
                {
                    this.spriteBatch.DrawString(GameScreen.Font18pt,row.Name,rowPos,Color.Gray);
                }

                // Entries begin 200 pixels right of the track name, spaced 50 apart.
                rowPos.X = rowPos.X + 200;

                row.Draw(this.levelUpEntryGraphicNormal, this.levelUpEntryGraphicPlus, this.spriteBatch, rowPos, 50);

                if (row.IsSelected == true)
                {
                    Vector2 selectedEntry = rowPos;

                    // Cursor offset for the current column: with a 49-pixel-wide entry texture
                    // this is columnIndex × 50 − 5, so column 2 gives 95, five pixels left of the
                    // entry drawn at 100.
                    selectedEntry.X = selectedEntry.X + ((this.columnIndex * this.levelUpEntryGraphicNormal.Width) + this.columnIndex - 5);

                    selectedEntry.Y = selectedEntry.Y - 5;

                    this.spriteBatch.Draw(this.levelUpEntryGraphicSelected, selectedEntry, Color.White);
                }

                // Resets X for the next track's name.
                rowPos.X = this.startRowPos.X;

                rowPos.Y = rowPos.Y + 75;
            }

            // rowIndex equal to rows.Count means the cursor is on Exit.
            if (this.rowIndex == this.rows.Count)
            {
                this.spriteBatch.DrawString(GameScreen.Font18pt,"Exit",rowPos,Color.White);
            }
            else
            {
                this.spriteBatch.DrawString(GameScreen.Font18pt,"Exit",rowPos,Color.Gray);
            }

            this.spriteBatch.Draw(this.aButtonTexture, aButtonRec, Color.White);
                
            this.spriteBatch.DrawString(GameScreen.Font14pt, "Select", this.selectPos, Color.White);
            
            this.spriteBatch.End();
        }

        /// <summary>
        /// Counts entries from the left up to the first one that is neither bought earlier nor
        /// chosen now. With entries 0–1 bought and 2 chosen it returns 3; a fully filled row
        /// returns its length, 9.
        /// </summary>
        private int GetIndex(int row)
        {
            int index = 0;

            index = 0;

            while (index < this.rows[row].Entries.Count)
            {
                LevelUpEntry entry = this.rows[row].Entries[index];

                if ((entry.IsSelected == false) && (entry.IsOriginallySelected == false))
                {
                    break;
                }

                index++;
            }

            return index;
        }

        public void AButtonPress()
        {
            // Exit: stores each track's new level, advances the stage description to the next
            // stage, hands it to the screen manager and transitions from this screen to a new
            // StageScreen.
            if (this.rowIndex == this.rows.Count)
            {
                
                this.selectSound.AddToQueue();

                this.lud.HealthIndex = this.GetIndex(0);

                this.lud.DamageIndex = this.GetIndex(1);

                this.lud.RunSpeedIndex = this.GetIndex(2);
                
                this.sd.UpdateNextStage(this.nextStageName);

                this.screenManagerService.GameDescription = this.sd;

                StageScreen stageScreen = new StageScreen(this.Game);

                TransitionScreen transitionScreen = new TransitionScreen(this.Game, this, stageScreen);

                this.screenManagerService.CurrentScreen = transitionScreen;
            }
            else
            {
                // Entries bought on an earlier visit can never be toggled.
                bool isSelectable = false;

                if (this.rows[this.rowIndex].Entries[this.columnIndex].IsOriginallySelected == false)
                {
                    bool canToggle = false;

                    // An entry can be toggled only if it is first or its left neighbour is chosen
                    // or bought, and its right neighbour is neither, so choices grow and shrink
                    // only at the right end of the filled run. Example: with 0–1 bought and 2
                    // chosen, column 3 can be chosen, column 2 can be cleared, and column 4 cannot
                    // change.
                    if (this.columnIndex > 0)
                    {
                        bool leftSelected = this.rows[this.rowIndex].Entries[this.columnIndex - 1].IsSelected;

                        bool originalSelected = this.rows[this.rowIndex].Entries[this.columnIndex - 1].IsOriginallySelected;

                        if (leftSelected == true || originalSelected == true)
                        {
                            canToggle = true;
                        }
                    }
                    else
                    {
                        canToggle = true;
                    }

                    if (canToggle == true)
                    {
                        // The last entry has no right neighbour to check.
                        if (this.columnIndex < this.rows[this.rowIndex].Entries.Count - 1)
                        {

                            bool rightSelected = this.rows[this.rowIndex].Entries[this.columnIndex + 1].IsSelected;

                            bool originalSelected = this.rows[this.rowIndex].Entries[this.columnIndex + 1].IsOriginallySelected;
                        

                            if (rightSelected == true || originalSelected == true)
                            {
                                canToggle = false;
                            }
                        }
                    }

                    isSelectable = canToggle;
                }

                if (isSelectable == true)
                {
                    // Clearing refunds one point; choosing needs at least one point and spends it,
                    // so this branch never takes PointsRemaining below 0.
                    if (this.rows[this.rowIndex].Entries[this.columnIndex].IsSelected == true)
                    {
                        this.rows[this.rowIndex].Entries[this.columnIndex].IsSelected = false;

                        this.lud.PointsRemaining++;
                        this.selectSound.AddToQueue();
                    }
                    else
                    {
                        if (this.lud.PointsRemaining > 0)
                        {
                            this.rows[this.rowIndex].Entries[this.columnIndex].IsSelected = true;

                            this.lud.PointsRemaining--;
                            this.selectSound.AddToQueue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only one direction is handled per event, checked in the order up, down, left, right.
        /// </summary>
        public void DPadComplete()
        {
            switch(this.inputService.DPad.Up)
            {
                case ButtonState.Pressed:

                    this.MoveUp();
                    
                break;

                case ButtonState.Released:

                    switch (this.inputService.DPad.Down)
                    {
                        case ButtonState.Pressed:

                            this.MoveDown();
                        break;

                        case ButtonState.Released:

                            switch(this.inputService.DPad.Left)
                            {
                                case ButtonState.Pressed:

                                    this.MoveLeft();

                                break;

                                case ButtonState.Released:

                                    switch(this.inputService.DPad.Right)
                                    {
                                        case ButtonState.Pressed:

                                            this.MoveRight();

                                        break;
                                    }

                                break;
                            }
                        break;
                    }
                break;
            }

            this.prevDPad = this.inputService.DPad;
        }

        public void LeftStickComplete()
        {
            // Only the dominant axis is acted on. Within it, a move happens when the stick crosses
            // from rest or the opposite side: prev (0, 0) to (0.2, 0.9) moves up once, and staying
            // at (0.2, 0.9) does nothing more.
            if (this.IsLeftUpDown() == true)
            {
                if (this.inputService.LeftStick.Y > 0)
                {
                    if (this.prevLeftStick.Y <= 0)
                    {
                        this.MoveUp();
                    }
                }

                if (this.inputService.LeftStick.Y < 0)
                {
                    if (this.prevLeftStick.Y >= 0)
                    {
                        this.MoveDown();
                    }
                }
            }
            else
            {
                if (this.inputService.LeftStick.X > 0)
                {
                    if (this.prevLeftStick.X <= 0)
                    {
                        this.MoveRight();
                    }
                }
            
                if (this.inputService.LeftStick.X < 0)
                {
                    if (this.prevLeftStick.X >= 0)
                    {
                        this.MoveLeft();
                    }
                }
            }

            // Stored after every callback, whichever axis was used, so the next edge test compares
            // against this reading.
            this.prevLeftStick = this.inputService.LeftStick;
        }

        public void BButtonPress()
        {
        }

        /// <summary>
        /// Compares absolute X and Y, and a tie (including the stick at rest) counts as vertical:
        /// (0.5, -0.5) is up/down and (0.6, 0.5) is left/right.
        /// </summary>
        private bool IsLeftUpDown()
        {
            bool isUpDown = true;

            float yAbs = this.inputService.LeftStick.Y;

            if (yAbs < 0)
            {
                yAbs = yAbs * -1;
            }

            float xAbs = this.inputService.LeftStick.X;

            if (xAbs < 0)
            {
                xAbs = xAbs * -1;
            }

            if (xAbs > yAbs)
            {
                isUpDown = false;
            }

            return isUpDown;
        }

        /// <summary>
        /// Moves to the next line, through Exit (index rows.Count) and back to 0: with three
        /// tracks, 0→1→2→3→0. Exit has no entries, so highlights change only while the index is
        /// below rows.Count. The move sound plays every time.
        /// </summary>
        private void MoveDown()
        {
            if (this.rowIndex < this.rows.Count)
            {
                this.rows[rowIndex].Entries[this.columnIndex].IsHighlighted = false;
            }

            this.rowIndex++;

            if (this.rowIndex > this.rows.Count)
            {
                this.rowIndex = 0;
            }

            if (this.rowIndex < this.rows.Count)
            {
                this.rows[rowIndex].Entries[this.columnIndex].IsHighlighted = true;
            }

            this.nextMenuSound.AddToQueue();

        }

        /// <summary>
        /// Mirror of MoveDown: 0 wraps to Exit at rows.Count.
        /// </summary>
        private void MoveUp()
        {
            if (this.rowIndex < this.rows.Count)
            {
                this.rows[this.rowIndex].Entries[this.columnIndex].IsHighlighted = false;
            }

            this.rowIndex--;
            
            if (this.rowIndex < 0)
            {
                this.rowIndex = this.rows.Count;
            }

            if (this.rowIndex < this.rows.Count)
            {
                this.rows[this.rowIndex].Entries[this.columnIndex].IsHighlighted = true;
            }

            this.nextMenuSound.AddToQueue();
        }

        /// <summary>
        /// Does nothing on Exit. Otherwise it steps right but stays on the last column, checked
        /// against the first track's length (nine, like every track here). The sound plays only
        /// when the column actually changes.
        /// </summary>
        private void MoveRight()
        {
            if (this.rowIndex < this.rows.Count)
            {
                this.rows[rowIndex].Entries[this.columnIndex].IsHighlighted = false;
                this.columnIndex++;

                if (this.columnIndex > this.rows[0].Entries.Count - 1)
                {
                    this.columnIndex--;
                }
                else
                {
                    this.nextMenuSound.AddToQueue();
                }

                this.rows[rowIndex].Entries[this.columnIndex].IsHighlighted = true;
            }
        }

        /// <summary>
        /// Does nothing on Exit and clamps at column 0, playing the sound only when the column
        /// changes.
        /// </summary>
        private void MoveLeft()
        {
            if (this.rowIndex < this.rows.Count)
            {
                this.rows[rowIndex].Entries[this.columnIndex].IsHighlighted = false;
                this.columnIndex--;

                if (this.columnIndex < 0)
                {
                    this.columnIndex = 0;
                }
                else
                {
                    this.nextMenuSound.AddToQueue();
                }

                this.rows[this.rowIndex].Entries[this.columnIndex].IsHighlighted = true;
            }
        }

        private class LevelUpRow
        {
            public int ProgressIndex;

            public List<LevelUpEntry> Entries;

            public bool IsSelected;

            public string Name;

            /// <summary>
            /// Draws entries left to right, entryXOffset apart, using the plus texture for special
            /// entries, and writes the highlighted entry's description to the right of the row.
            /// </summary>
            public void Draw(Texture2D normal, Texture2D special, SpriteBatch spriteBatch, Vector2 rowPos,int entryXOffset)
            {
                Vector2 pos = Vector2.Zero;

                pos.X = rowPos.X;

                pos.Y = rowPos.Y;

                foreach (LevelUpEntry entry in this.Entries)
                {
                    if (entry.IsSpecialEntry == true)
                    {
                        entry.Draw(special, spriteBatch, pos);
                    }
                    else
                    {
                        entry.Draw(normal, spriteBatch, pos);
                    }

                    pos.X = pos.X + entryXOffset;

                    if (entry.IsHighlighted == true)
                    {
                        Vector2 descriptionPos = pos;

                        // Places the description past the whole row: with nine entries, 9 × 49 + 9
                        // + 10 = 460 pixels right of rowPos. rowPos is a by-value copy, so this
                        // assignment does not move the caller's position.
                        descriptionPos.X = rowPos.X = rowPos.X + (this.Entries.Count * 49 + this.Entries.Count + 10);

                        spriteBatch.DrawString(GameScreen.Font18pt, entry.Description, descriptionPos, Color.White);

                    }
                }

            }
        }

        private class LevelUpEntry
        {
            public string Description;

            public bool IsOriginallySelected;

            public bool IsSelected;

            public bool IsSpecialEntry;

            public bool IsHighlighted;

            /// <summary>
            /// Tint order: chosen this visit is aquamarine, bought earlier is white with alpha 200,
            /// and anything else is white with alpha 100. A chosen entry takes precedence over an
            /// originally selected one.
            /// </summary>
            public void Draw(Texture2D texture, SpriteBatch spriteBatch, Vector2 pos)
            {
                if (this.IsSelected == true)
                {
                    spriteBatch.Draw(texture, pos, Color.Aquamarine);
                }
                else if (this.IsOriginallySelected == true)
                {
                    spriteBatch.Draw(texture, pos, new Color((byte)255, (byte)255, (byte)255, (byte)200));
                }
                else
                {
                    spriteBatch.Draw(texture, pos, new Color((byte)255, (byte)255, (byte)255, (byte)100));
                }
            }
        }
    }
}
