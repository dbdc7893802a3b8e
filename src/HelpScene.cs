/*
 * A help screen that shows one of two help images centred on screen. Show resets it to the first
 * image. All output comes from DrawHUD; Draw draws nothing. With no game in progress a full-screen
 * background is drawn under the image; during a game the action scene is drawn underneath instead.
 * currentHelpScene is public: 0 selects the first image, and any other value selects the second.
 */
#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using SolnoVo.Core;
#endregion

namespace SolnoVo
{
    public class HelpScene : GameScene
    {
        protected Texture2D textureBackTexture;
        protected Texture2D textureFrontTexture;
        protected Texture2D textureFrontTexture2;
        protected Game1 game;
        public int currentHelpScene;

        public HelpScene(Game1 curGame, ref Texture2D textureBack, ref Texture2D textureFront, ref Texture2D textureFront2)
            : base(curGame)
        {
            game = curGame;
            
            textureBackTexture = textureBack;
            textureFrontTexture = textureFront;
            textureFrontTexture2 = textureFront2;
        }

        public override void Show()
        {
            // Every time the scene is shown, it starts on the first image.
            currentHelpScene = 0;
            base.Show();
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {

        }

        public void DrawHUD(Microsoft.Xna.Framework.GameTime gameTime)
        {

            // No Begin or End is called here, so this SpriteBatch must already be between Begin
            // and End when DrawHUD runs.
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            if (game.gameInProgress == false)
            {
                // The background is drawn at the top-left at its own size, behind the help image.
                spriteBatch.Draw(textureBackTexture, Vector2.Zero, Color.White);

                if (currentHelpScene == 0)
                {
                    // Using half the texture size as the origin puts the image's centre at the
                    // screen centre. The layer depth is 1.0 at scale 1.
                    spriteBatch.Draw(textureFrontTexture, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0.0f, new Vector2(textureFrontTexture.Width / 2, textureFrontTexture.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                }
                else
                {
                    spriteBatch.Draw(textureFrontTexture2, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0.0f, new Vector2(textureFrontTexture2.Width / 2, textureFrontTexture2.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                }
                    
            }
            else
            {
                // The action scene is drawn first so the help image lands on top of it.
                game.actionScene.Draw(gameTime);
                if (currentHelpScene == 0)
                {
                    spriteBatch.Draw(textureFrontTexture, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0.0f, new Vector2(textureFrontTexture.Width / 2, textureFrontTexture.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                }
                else
                {
                    spriteBatch.Draw(textureFrontTexture2, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0.0f, new Vector2(textureFrontTexture2.Width / 2, textureFrontTexture2.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
                }
            }

            base.Draw(gameTime);
        }
    }
}
