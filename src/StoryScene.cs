/*
 * Shows the opening story as a letter that scrolls up over a framed window and ends with a prompt
 * to press Start. Update moves a shared scroll offset upward until it reaches a stop point, and
 * Show rewinds it to the start. DrawHUD draws the window and every text line at positions shifted
 * by that offset. Draw itself renders nothing, so the scene only appears when an outside caller
 * invokes DrawHUD between Begin and End on the SpriteBatch taken from the game's services.
 */
using System;
using System.Linq;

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
    public class StoryScene : GameScene
    {
        /// <summary>
        /// Typed as Game1 so its Width and Height can be used to center the window and the text.
        /// </summary>
        private Game1 game;
        private SpriteFont font; //font
        protected Texture2D textureBackTexture; //back of window
        protected Texture2D textureFrontTexture; //front of window
        protected SpriteBatch spriteBatch; //for drawing
        /// <summary>
        /// Added to each line's base y; it starts at 600 and is lowered to -1340.
        /// </summary>
        protected float scrollPosition; //where to draw text

        public StoryScene(Game curGame, ref Texture2D textureBack, ref Texture2D textureFront, SpriteFont smallFont,SpriteFont largeFont,Texture2D choosePlayerSelectedTexture)
            : base(curGame)
        {
            // Throws if the game passed in is not a Game1.
            game = (Game1)curGame;
            
            //get the spritebatch
            spriteBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch)); //init sprite
            
            //scrolling
            scrollPosition = 600; //start below the window

            //for the text
            font = largeFont;

            //textures
            textureBackTexture = textureBack; //back
            textureFrontTexture = textureFront; //front
        }
        public override void Update(GameTime gameTime)
        {
            // From 600 at 0.5 per call, it takes 3880 updates to reach exactly -1340, where the
            // check fails and scrolling stops. The prompt at base 1700 then rests at y 360. Speed
            // is counted per Update call and is not scaled by gameTime.
            if (scrollPosition > -1340)
            {
                scrollPosition -= .5f; //move the text up
            }

            // Scrolling runs on every call here; DrawHUD and Show do not check whether the scene
            // is visible.
            base.Update(gameTime);
        }
        /// <summary>
        /// Left empty; all drawing happens in DrawHUD.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
        }

        #region Editor methods

        public override void Show()
        {
            // Reopening the scene restarts the crawl from below the window instead of where it
            // last stopped.
            scrollPosition = 600; //reset initial position to bottom

            base.Show();
        }

        public override void Hide()
        {
            // Adds nothing to the base behaviour, so the scroll offset is kept until the next
            // Show.
            base.Hide();
        }

        #endregion

        //draw the HUD over the top of the game
        public void DrawHUD(GameTime gameTime)
        {
            //draw the main window
            spriteBatch.Draw(textureBackTexture,Vector2.Zero,null, Color.White); //draw the background black rectangle
            // The origin is the texture's center, so the window is centered on screen at three
            // times its size, on layer depth 1.
            spriteBatch.Draw(textureFrontTexture, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0, new Vector2(textureFrontTexture.Width / 2, textureFrontTexture.Height / 2), new Vector2(3, 3), SpriteEffects.None, 1); //window with story and text

            //write the text
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 100 + scrollPosition), "Dear sis,", 1);
            // Lines sit 50 pixels apart and each paragraph break adds another 50. Every line
            // shares a left edge 350 pixels left of screen center.
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 200 + scrollPosition), "This may be my last message,", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 250 + scrollPosition), "things are getting rough out here.", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 300 + scrollPosition), "We moved to this planet on the", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 350 + scrollPosition), "promise of a better life. Tax-free", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 400 + scrollPosition), "living in a multi-family underground", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 450 + scrollPosition), "complex, and the chance to study the", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 500 + scrollPosition), "bizarre creatures here, it seemed like", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 550 + scrollPosition), "an adventure we couldn't pass up.", 1);
            //second paragraph
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 650 + scrollPosition), "But we underestimated how aggressive", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 700 + scrollPosition), "these creatures are. The lizards", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 750 + scrollPosition), "attack in packs, in swarms so thick", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 800 + scrollPosition), "they black out the horizon.", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 850 + scrollPosition), "We're building up the defenses outside", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 900 + scrollPosition), "but I don't know if we'll last the", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 950 + scrollPosition), "next few nights until the military", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 1000 + scrollPosition), "reaches our colony.", 1);
            //third paragraph
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 1100 + scrollPosition), "If you don't hear from me again,", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 - 350, 1150 + scrollPosition), "know that I love you....", 1);
            //final message
            drawText(new Vector2(game.Width / 2, 1700 + scrollPosition), "Press Start to begin....", 1);

            // Called from here because the overridden Draw does nothing.
            base.Draw(gameTime);
        }
        //for drawing text
        protected void drawText(Vector2 position, String TextToDraw, float Scale)
        {
           //get the middle of drawn text
            float x = font.MeasureString(TextToDraw).X;
            // Measuring the text gives its full width and height, so the origin below is its
            // middle.
            float y = font.MeasureString(TextToDraw).Y;

            // With this origin, position marks the text's center. The black copy is drawn first, 1
            // pixel down and right, so the white copy covers it and leaves a drop shadow.
            Vector2 origin = new Vector2(x/2, y/2);
            //draw the shaded text
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X + 1, position.Y + 1), Color.Black, 0.0f, origin, Scale, SpriteEffects.None, 0.0f);
            //draw the text
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X, position.Y), Color.White, 0.0f, origin, Scale, SpriteEffects.None, 0.0f);
        }

        //for drawing text
        protected void drawTextNonCenter(Vector2 position, String TextToDraw, float Scale)
        {
            //draw the shaded text
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X + 1, position.Y + 1), Color.Black, 0.0f, Vector2.Zero, Scale, SpriteEffects.None, 0.0f);
            //draw the text
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X, position.Y), Color.White, 0.0f, Vector2.Zero, Scale, SpriteEffects.None, 0.0f);
        }
    }
}
