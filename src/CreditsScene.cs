/*
 * Shows a scrolling credits screen. A single scroll offset is reset to 600 on construction and on
 * every Show, and drops by 0.5 per Update until it reaches -1640. DrawHUD adds that offset to each
 * fixed text y position, so the whole block moves up together. Draw is empty, so all visible
 * output comes from DrawHUD, which calls spriteBatch.Draw without Begin and so needs a caller that
 * has already begun the shared batch. Show starts music track 11 only when nothing is playing, and
 * Hide stops whatever is playing.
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
    public class CreditsScene : GameScene
    {
        /// <summary>
        /// The Game passed in, cast to Game1; it supplies the screen size and the song list.
        /// </summary>
        Game1 game;
        // Fonts
        SpriteFont font;
        // Graphics
        protected Texture2D textureBackTexture;     // The texture of the noise background
        protected Texture2D textureFrontTexture;        // The texture for the menu in the foreground
        // Sprite Batch
        protected SpriteBatch spriteBatch;               // The spritebatch to draw everything with
        // Variables
        protected float scrollPosition;


        /// <summary>
        /// Only largeFont is stored, and it is used for every line. The texture arguments are read
        /// once, so reassigning the caller's variables later does not change what this scene draws.
        /// The SpriteBatch comes from the game services and must be registered before this scene is
        /// built, since GetService returns null otherwise.
        /// </summary>
        public CreditsScene(Game curGame, ref Texture2D textureBack, ref Texture2D textureFront, SpriteFont smallFont, SpriteFont largeFont, Texture2D choosePlayerSelectedTexture)
            : base(curGame)
        {
            game = (Game1)curGame;
            // Get managers
            spriteBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
            scrollPosition = 600;
            font = largeFont;
            textureBackTexture = textureBack;
            textureFrontTexture = textureFront;
        }

        public override void Update(GameTime gameTime)
        {
            // -1200 - 440 = -1640. Scrolling from 600 takes (600 + 1640) / 0.5 = 4480 updates. At
            // the stop value the last line, drawn at 2000 + scrollPosition, sits at y = 360.
            if (scrollPosition > -1200 - 440)
            {
                scrollPosition -= .5f;
            }

            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
        }

        public override void Show()
        {
            // Resetting the offset makes every visit start from the top, with "CREDITS" at y =
            // 700.
            scrollPosition = 600;
            // Checking for Stopped keeps a song that is already playing from being restarted or
            // replaced.
            if (MediaPlayer.State == MediaState.Stopped)
            {
                MediaPlayer.Play(game.song[11]);
            }
            base.Show();
        }

        public override void Hide()
        {
            // Stops the music whether or not this scene started it.
            MediaPlayer.Stop();
            base.Hide();
        }

        /// <summary>
        /// Draws the background at the origin, then the front texture at screen center, then the
        /// text. Labels go in a left column at center - 500 and names in a right column at center +
        /// 100, with rows 50 pixels apart. An entry with several names continues in the right
        /// column on the following rows.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            // Background texture
            // Background
            spriteBatch.Draw(textureBackTexture, Vector2.Zero, null, Color.White);
            // Center
            spriteBatch.Draw(textureFrontTexture, new Vector2(game.Width / 2, game.Height / 2), null, Color.White, 0, new Vector2(textureFrontTexture.Width / 2, textureFrontTexture.Height / 2), new Vector2(3, 3), SpriteEffects.None, 1);

            // Centered through drawText at twice the font size; right after Show it appears at y =
            // 100 + 600 = 700.
            drawText(new Vector2(game.Width / 2, 100 + scrollPosition), "CREDITS", 2);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 400 + scrollPosition), "Creator", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 400 + scrollPosition), "Alex Rowan", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 450 + scrollPosition), "Programming", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 450 + scrollPosition), "Alex Rowan", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 550 + scrollPosition), "Music", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 550 + scrollPosition), "Sam Fielding", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 600 + scrollPosition), "Alex Rowan", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 650 + scrollPosition), "Sound Effects", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 650 + scrollPosition), "Microsoft", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 700 + scrollPosition), "Brightleaf", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 750 + scrollPosition), "DJ Calder", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 800 + scrollPosition), "Quillon", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 850 + scrollPosition), "RedHeron", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 900 + scrollPosition), "EchoPine", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 950 + scrollPosition), "Nils Ardent", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 1000 + scrollPosition), "Harborfox", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 1050 + scrollPosition), "Lizard 3D Model", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 1050 + scrollPosition), "3drt.com", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 1100 + scrollPosition), "Space Marine 3D Model", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 1100 + scrollPosition), "Forgeline Studio", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 1150 + scrollPosition), "Hatch 3D Model", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 1150 + scrollPosition), "galeworks", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 1200 + scrollPosition), "Menu Background", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 1200 + scrollPosition), "Mira Volkan", 1);

            drawTextNonCenter(new Vector2(game.Width / 2 - 500, 1250 + scrollPosition), "Other Art", 1);
            drawTextNonCenter(new Vector2(game.Width / 2 + 100, 1250 + scrollPosition), "Alex Rowan", 1);

            // The closing lines use drawText, so each is centered on the screen width rather than
            // left-aligned.
            drawText(new Vector2(game.Width / 2, 1500 + scrollPosition), "Special Thanks to my testers, as well as my  ", 1);
            drawText(new Vector2(game.Width / 2, 1550 + scrollPosition), "friends, family, and beautiful fiancee Jenna ", 1);
            drawText(new Vector2(game.Width / 2, 1600 + scrollPosition), "for supporting me while I worked on this", 1);

            drawText(new Vector2(game.Width / 2, 2000 + scrollPosition), "Thanks for playing SolnoVo!", 1);

            // base.Draw is called from here because Draw itself does nothing.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws text centered on position with a one-pixel black drop shadow. The origin is half
        /// the unscaled measured size and scales with the text, so "CREDITS" at scale 2 stays
        /// centered on position. Both passes share that origin, which keeps shadow and text
        /// aligned.
        /// </summary>
        protected void drawText(Vector2 position, string TextToDraw, float Scale)
        {
            float x = font.MeasureString(TextToDraw).X;
            float y = font.MeasureString(TextToDraw).Y;

            Vector2 origin = new Vector2(x / 2, y / 2);

            // Shadow pass, shifted one pixel right and down. Both passes use layer depth 0, so
            // which one ends up on top follows draw order, not depth.
            spriteBatch.DrawString(
                font,
                TextToDraw,
                new Vector2(position.X + 1, position.Y + 1),
                Color.Black,
                0,
                origin,
                Scale,
                SpriteEffects.None,
                0
            );

            spriteBatch.DrawString(
                font,
                TextToDraw,
                new Vector2(position.X, position.Y),
                Color.White,
                0,
                origin,
                Scale,
                SpriteEffects.None,
                0
            );
        }

        /// <summary>
        /// Same shadowed drawing as drawText but with a zero origin. Position is the text's
        /// top-left corner, so strings of different length line up on their left edge.
        /// </summary>
        protected void drawTextNonCenter(Vector2 position, string TextToDraw, float Scale)
        {
            spriteBatch.DrawString(
                font,
                TextToDraw,
                new Vector2(position.X + 1, position.Y + 1),
                Color.Black,
                0,
                Vector2.Zero,
                Scale,
                SpriteEffects.None,
                0
            );

            spriteBatch.DrawString(
                font,
                TextToDraw,
                new Vector2(position.X, position.Y),
                Color.White,
                0,
                Vector2.Zero,
                Scale,
                SpriteEffects.None,
                0
            );
        }
    }
}
