/*
 * Shows the player-selection menu. Its Draw override is empty, so the scene is drawn only through
 * DrawHUD. With no game in progress, DrawHUD draws the background and a centered front panel.
 * Otherwise it redraws the action scene and lays a see-through panel over it. The base draw comes
 * last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SolnoVo.Core;

namespace SolnoVo
{
    public class ChoosePlayersScene : GameScene
    {
        private Game1 game;
        protected Texture2D textureBackTexture;
        protected Texture2D textureFrontTexture;

        private ChoosePlayersMenu choosePlayersMenu;

        
        public ChoosePlayersScene(Game curGame, ref Texture2D textureBack, ref Texture2D textureFront, SpriteFont smallFont, SpriteFont largeFont, Texture2D choosePlayerSelectedTexture)
            : base(curGame)
        {
            game = (Game1)curGame;
            textureBackTexture = textureBack;
            textureFrontTexture = textureFront;

            choosePlayersMenu = new ChoosePlayersMenu(game, smallFont, largeFont, choosePlayerSelectedTexture);
            Components.Add(choosePlayersMenu);

        }

        public override void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Uses the shared SpriteBatch without calling Begin, so the caller must have begun the
        /// batch.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            if (!game.gameInProgress)
            {
                spriteBatch.Draw(textureBackTexture, Vector2.Zero, null, Color.White);
                // The origin is half the texture size, so the panel is centered on the screen.
                spriteBatch.Draw(textureFrontTexture, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0, new Vector2(textureFrontTexture.Width / 2, textureFrontTexture.Height / 2), 1.0f, SpriteEffects.None, 1f);
            }
            else
            {
                //overlay ontop of action scene
                game.actionScene.Draw(gameTime);
                // An alpha of 150 out of 255 lets the action scene show through the panel.
                spriteBatch.Draw(textureFrontTexture, new Vector2(game.Width / 2, game.Height / 2), null, new Color(Color.White, 150), 0, new Vector2(textureFrontTexture.Width / 2, textureFrontTexture.Height / 2), 1.0f, SpriteEffects.None, 1f);
            }
            base.Draw(gameTime);
        }

    }
}
