/*
 * Base screen that loads the art every game screen draws with. It loads four static sprite fonts
 * and per-instance title, border, button and dimmer textures, and creates a sprite batch on the
 * game's graphics device. It looks up the screen manager service once and exposes that service's
 * game description as a StageDescription.
 */
using Integrity;
using Integrity.Component;
using Integrity.Screen;
using Integrity.Work;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using EldaNor.Dashboard;
using EldaNor.Grunt;
using EldaNor.Player;
using EldaNor.Stage;

namespace EldaNor.GameScreen
{
    public class GameScreen : ScreenPlay
    {
        protected Texture2D titleTexture;
        protected Texture2D borderTexture;
        protected Texture2D aButtonTexture;
        protected Texture2D bButtonTexture;
        public static SpriteFont Font14pt;
        public static SpriteFont Font18pt;
        public static SpriteFont Font24pt;
        public static SpriteFont Font36pt;

        protected IScreenManagerService screenManagerService;
        /// <summary>
        /// The cast runs on every read. It throws if the screen manager's GameDescription is not a
        /// StageDescription, and it needs screenManagerService to have been found.
        /// </summary>
        protected StageDescription stageDescription
        {
            get { return (StageDescription)screenManagerService.GameDescription; }
        }
        protected SpriteBatch spriteBatch;
        protected Texture2D dimmerTexture;

        public GameScreen(Game g)
            : base(g)
        {
            // The fonts are static, so the null checks mean only the first constructed screen
            // loads them, and every later screen reuses the same instances.
            if (Font14pt == null) { Font14pt = g.Content.Load<SpriteFont>(@"CAGingerMint14"); }
            if (Font18pt == null) { Font18pt = g.Content.Load<SpriteFont>(@"CAGingerMint18"); }
            if (Font24pt == null) { Font24pt = g.Content.Load<SpriteFont>(@"CAGingerMint24"); }
            if (Font36pt == null) { Font36pt = g.Content.Load<SpriteFont>(@"CAGingerMint36"); }
            titleTexture = g.Content.Load<Texture2D>(@"TitleScreen");
            borderTexture = g.Content.Load<Texture2D>(@"Border");
            aButtonTexture = g.Content.Load<Texture2D>(@"xboxControllerButtonA");
            bButtonTexture = g.Content.Load<Texture2D>(@"xboxControllerButtonB");

            // GetService returns null when no IScreenManagerService is registered, so the service
            // must be in Game.Services before any screen is built.
            screenManagerService = (IScreenManagerService)g.Services.GetService(typeof(IScreenManagerService));

            spriteBatch = new SpriteBatch(g.GraphicsDevice);
            dimmerTexture = g.Content.Load<Texture2D>(@"DarkBox");
        }
    }
}
