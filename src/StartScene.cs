/*
 * Runs the title menu scene. A TextMenuComponent lists the modes, and in trial mode it adds a "Buy
 * Game" entry at index 5. Each Update compares the scene's isTrialMode with Guide.IsTrialMode and
 * rebuilds the menu items when they differ, which puts the selection back on index 0. Show starts
 * the menu song if none is playing and centres the menu. DrawHUD draws the background, then the
 * overlay, then the menu, inside a SpriteBatch the caller has already begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SolnoVo.Core;

namespace SolnoVo
{
    public class StartScene : GameScene
    {
        protected TextMenuComponent menu;
        protected Texture2D text_bgTexture;
        protected Texture2D backgroundTexture;
        protected Texture2D backgroundOverlayTexture;
        protected SpriteBatch spriteBatch;
        protected Game1 game;
        public bool isTrialMode;
        protected SpriteFont font;
        string[] items;       

        public StartScene(Game curGame, SpriteFont smallFont, SpriteFont largeFont, ref Texture2D background, ref Texture2D backgroundOverlay, ref Texture2D text_bg)
            : base(curGame)
        {
            font = largeFont;
            game = (Game1)curGame;

            // The menu is added to the scene's Components, so it is updated through base.Update,
            // while DrawHUD draws it explicitly.
            menu = new TextMenuComponent(game, largeFont, largeFont, text_bg, 1.0f, false);

          
            isTrialMode = Guide.IsTrialMode;

            if (isTrialMode)
            {
                enableTrialMode();
            }
            else
            {
                disableTrialMode();
            }
            
            Components.Add(menu);
            
            text_bgTexture = text_bg;
            backgroundTexture = background;
            backgroundOverlayTexture = backgroundOverlay;
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        }
        

        public override void Show()
        {
            if (MediaPlayer.State == MediaState.Stopped)
            {
                // The song starts only when the player is stopped, so coming back to this scene
                // does not restart music that is already playing.
                MediaPlayer.Play(game.song[10]);
            }

            // The menu is placed at the screen centre on every Show, so a changed screen size is
            // picked up.
            menu.Position = new Vector2((game.Width / 2), (game.Height/2));

            

            menu.Visible = true;
            menu.Enabled = true;
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// This is an index into the current items. Index 5, "Buy Game", exists only while the
        /// trial item list is set.
        /// </summary>
        public int SelectedMenuIndex
        {
            get { return menu.SelectedIndex; }
        }

        private void enableTrialMode()
        {
            items = new string[6];
            items[0] = "Play Defense";
            items[1] = "Play Survival";
            items[2] = "Help";
            items[3] = "Credits";
            items[4] = "Quit";
            items[5] = "Buy Game";
            menu.SetMenuItems(items);

            menu.SelectedIndex = 0;

            isTrialMode = true;
        }

        private void disableTrialMode()
        {
            items = new string[5];
            items[0] = "Play Defense";
            items[1] = "Play Survival";
            items[2] = "Help";
            items[3] = "Credits";
            items[4] = "Quit";
            menu.SetMenuItems(items);

            menu.SelectedIndex = 0;

            isTrialMode = false;
        }

        public override void Update(GameTime gameTime)
        {
           
            // Both checks run on every step, so buying the game, or the platform reporting a
            // trial, takes effect while the menu is showing.
            if (isTrialMode == true && Guide.IsTrialMode == false)
            {
                disableTrialMode();
            }
            
            if (isTrialMode == false && Guide.IsTrialMode == true)
            {
                enableTrialMode();
            }
     
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
        }

        public void DrawHUD(GameTime gameTime)
        {
            // The source rectangle is screen-sized from the texture's top-left corner. With the
            // origin at half the screen size and drawn at the screen centre, it lands at (0, 0)
            // and covers the screen.
            spriteBatch.Draw(backgroundTexture, new Vector2(game.Width / 2, game.Height / 2), new Rectangle(0, 0, game.Width, game.Height),Color.White, 0.0f,
            new Vector2(game.Width / 2, game.Height / 2), 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(backgroundOverlayTexture, new Vector2(game.Width / 2, game.Height / 2), new Rectangle(0, 0, game.Width, game.Height), Color.White, 0.0f,
            new Vector2(game.Width / 2, game.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
      

            // The menu is drawn last so it appears over both background layers.
            menu.Draw(gameTime);
        }       
    }
}
