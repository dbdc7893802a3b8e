/*
 * Draws the screen that offers the full game in trial mode and leaves it once the trial ends.
 * Drawing happens only in DrawHUD, which never calls Begin, so the caller must already have begun
 * the shared SpriteBatch. DrawHUD draws a back texture, then a centred front texture scaled three
 * times. Over them it draws the offer text in shadowed rows, each shifted down by scrollPosition.
 * Update watches the start scene's trial flag against Guide.IsTrialMode.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SolnoVo.Core;
#endregion

namespace SolnoVo
{
    public class BuyScene : GameScene
    {
        private Game1 game;
        private SpriteFont font;

        protected Texture2D textureBackTexture;
        protected Texture2D textureFrontTexture;
        
        protected SpriteBatch spriteBatch;
        /// <summary>
        /// Vertical offset added to every text row. The constructor sets 600 and Show resets it to
        /// 0, so once shown the rows sit at their listed Y values.
        /// </summary>
        protected float scrollPosition;

        

        /// <summary>
        /// Constructor.
        /// </summary>
        public BuyScene(Game curGame, ref Texture2D textureBack, ref Texture2D textureFront, 
            SpriteFont smallFont, SpriteFont largeFont, Texture2D choosePlayerSelectedTexture)
            : base(curGame)
        {
            game = (Game1)curGame;

            // The SpriteBatch is fetched from the game's services, so this scene draws with the
            // same instance as the rest of the game.
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            scrollPosition = 600.0f;

            font = largeFont;
            
            textureBackTexture = textureBack;
            textureFrontTexture = textureFront;

        }

        
        public override void Update(GameTime gameTime)
        {
            //if they've gotten back and the trial mode is over, return to the start scene
            if (game.startScene.isTrialMode == true && Guide.IsTrialMode == false)
            {

                // The start scene's flag still says trial here because its own Update, which
                // clears the flag, has not run while this scene was showing.
                game.ShowScene(game.startScene);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Left empty on purpose, so drawing happens only when DrawHUD is called.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
        }

        public override void Show()
        {
        
            scrollPosition = 0.0f;
            base.Show();
        }

        public void DrawHUD(GameTime gameTime)
        {
            spriteBatch.Draw(textureBackTexture, Vector2.Zero, null, Color.White);
            // The origin is set to the texture's middle, so the texture is centred on the screen
            // centre while scaled 3 times along each axis.
            spriteBatch.Draw(textureFrontTexture, new Vector2((game.Width / 2), (game.Height / 2)), null, Color.White, 0f,
                new Vector2((textureFrontTexture.Width / 2), (textureFrontTexture.Height / 2)), new Vector2(3, 3), SpriteEffects.None, 1.0f);

            drawText(new Vector2(game.Width / 2, 100 + scrollPosition), "Unlock the full game and get:", 1.0F);
            // The feature rows are left-aligned 530 pixels left of the screen centre and spaced 40
            // pixels apart. The two rows with leading spaces continue the survival-mode row.
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 130 + scrollPosition), "-40 Rounds of intense strategy/action", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 170 + scrollPosition), "-4 skill levels to conquer", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 210 + scrollPosition), "-Survival mode - The lizards are even more aggressive,", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 250 + scrollPosition), "                    they now attack you rather than your home,", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 290 + scrollPosition), "                    adapt new strategies or face certain death", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 330 + scrollPosition), "-3 upgradeable turrets to build including the powerful laser turret!", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 370 + scrollPosition), "-Upgrade barriers to forcefields that only you can pass through", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 410 + scrollPosition), "-Berserkers! They'll rip through your defenses if you don't take them out", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 450 + scrollPosition), "-8 power-ups including the unstoppable laser powerup!", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 490 + scrollPosition), "-Unique rounds that challenge you in fun new ways!", 0.75F);
            drawTextNonCenter(new Vector2(game.Width / 2 - 530, 530 + scrollPosition), "-And more! Unlock it today! Only 80 Microsoft points (About $1 U.S.)", 0.75F);
            

            drawText(new Vector2(game.Width / 2, 600 + scrollPosition), "Press A to purchase      Press B to Exit", 1.0F);

            // base.Draw draws any child components on top of the text drawn above.
            base.Draw(gameTime);
        }


        /// <summary>
        /// Centres the text on position by using half of its measured size as the origin. For
        /// example, a 200x30 string gets origin (100, 15). A black copy one pixel right and down is
        /// drawn first, then a white copy over it, which gives a drop shadow.
        /// </summary>
        protected void drawText(Vector2 position, string TextToDraw, float Scale)
        {
            float stringWidth = font.MeasureString(TextToDraw).X;
            float stringHeight = font.MeasureString(TextToDraw).Y;
            Vector2 textCenter = new Vector2(stringWidth / 2, stringHeight / 2);

            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X + 1, position.Y + 1), Color.Black, 0, textCenter, Scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X, position.Y), Color.White, 0, textCenter, Scale, SpriteEffects.None, 0);

        }

        /// <summary>
        /// Same shadowed drawing as drawText, but the origin (0, 0) makes position the text's
        /// top-left corner.
        /// </summary>
        protected void drawTextNonCenter(Vector2 position, string TextToDraw, float Scale)
        {
            Vector2 textCenter = new Vector2(0,0);

            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X + 1, position.Y + 1), Color.Black, 0, textCenter, Scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X, position.Y), Color.White, 0, textCenter, Scale, SpriteEffects.None, 0);

        }
    }


}
