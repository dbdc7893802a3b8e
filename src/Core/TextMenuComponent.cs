/*
 * Draws a vertical list of strings centred on a position over a translucent background, and moves
 * a highlighted selection up or down from the keyboard arrows, the D-pads of four gamepads and
 * their left thumbsticks. SetMenuItems replaces the strings and recomputes Width and Height.
 * Update compares each frame's input with the states saved at the end of the previous Update, so a
 * move fires once per press rather than every frame it is held. Draw paints the background and
 * then the text through a SpriteBatch taken from the game services, which the caller must already
 * have begun.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo.Core
{
    public class TextMenuComponent : DrawableGameComponent
    {
        #region Fields

        protected SpriteBatch spriteBatch;
        protected readonly SpriteFont regularFont, selectedFont;
        protected int selectedIndex;
        private String[] TextToDraw;
        protected Color regularColor = Color.White;
        protected Color selectedColor = Color.Red;
        protected Vector2 position;
        private float spriteScale = 1f;
        /// <summary>
        /// Background alpha; the text uses 1.7 times this, which for 150 gives 255, so the text is
        /// opaque while the background shows through.
        /// </summary>
        private byte messageAlpha = 150;

        // need this to compare to determine when DPad is down or up
        protected KeyboardState oldKeyboardState;
        /// <summary>
        /// One saved state per gamepad, PlayerIndex.One to Four, each refreshed at the end of
        /// Update.
        /// </summary>
        protected GamePadState oldGamePadState1;
        protected GamePadState oldGamePadState2;
        protected GamePadState oldGamePadState3;
        protected GamePadState oldGamePadState4;

        // width and height of whole menu
        protected int width, height;

        // background texture
        private Texture2D text_bgTexture;
        private bool centerText;


        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new menu component.
        /// </summary>
        public TextMenuComponent(Game game, SpriteFont normalFont, SpriteFont selectedFont, Texture2D text_bgTexture, float spriteScale, bool centerText)
            : base(game)
        {
            this.centerText = centerText;
            this.spriteScale = spriteScale;
            this.text_bgTexture = text_bgTexture;
            this.regularFont = normalFont;
            this.selectedFont = selectedFont;

            // The menu starts with no items until SetMenuItems supplies them; drawing before then
            // reads element 0 of this empty array and throws.
            TextToDraw = new String[0];

            // Look up our SpriteBatch.
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            // Seeding the previous states with the current input means a thumbstick already pushed
            // past ±0.5 when the menu is built does not count as a new move on the first Update.
            oldKeyboardState = Keyboard.GetState();
            oldGamePadState1 = GamePad.GetState(PlayerIndex.One);
            oldGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            oldGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            oldGamePadState4 = GamePad.GetState(PlayerIndex.Four);
        }

        #endregion

        public void SetMenuItems(String[] items)
        {
            // The array reference is stored as given, and selectedIndex is not reset here.
            TextToDraw = items;
            CalculateBounds();
        }

        #region Properties

        public int Width
        {
            get
            {
                return width;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }


        /// <summary>
        /// Gets or sets the index of the selected menu entry.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }
            set
            {
                this.selectedIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the color used to display unselected menu entries.
        /// </summary>
        public Color RegularColor
        {
            get
            {
                return this.regularColor;
            }
            set
            {
                this.regularColor = value;
            }
        }


        /// <summary>
        /// Gets or sets the color used to display the selected menu entry.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                return this.selectedColor;
            }
            set
            {
                this.selectedColor = value;
            }
        }

        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }
        #endregion

        #region Methods

        protected void CalculateBounds()
        {
            // Width is the widest string and height is one LineSpacing per item, so three items at
            // 24 pixels spacing give a height of 72. Both are measured with selectedFont rather
            // than the regularFont used for drawing.
            width = 0;
            height = 0;

            Vector2 sizeOfString;
            foreach (String s in TextToDraw)
            {
                sizeOfString = selectedFont.MeasureString(s);
                if (sizeOfString.X > width)
                    width = (int)sizeOfString.X;
                height += selectedFont.LineSpacing;
            }
        }

        /// <summary>
        /// Updates the menu component.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            GamePadState currentGamePadState1 = GamePad.GetState(PlayerIndex.One);
            GamePadState currentGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState currentGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState currentGamePadState4 = GamePad.GetState(PlayerIndex.Four);

            // Keys and D-pad buttons count on release: a move fires in the frame where a button
            // was down at the last Update and is up now, so holding it does nothing until it is
            // let go.
            KeyboardState keyboardState = Keyboard.GetState();

            // up and down are on game pad or arrow keys on the keyboard
            bool menuDownPressed =
                ((oldKeyboardState.IsKeyDown(Keys.Down))
                 && (keyboardState.IsKeyUp(Keys.Down)));

            bool menuUpPressed =
                (oldKeyboardState.IsKeyDown(Keys.Up))
                && keyboardState.IsKeyUp(Keys.Up);

            menuDownPressed |=
                (oldGamePadState1.DPad.Down == ButtonState.Pressed)
                && (currentGamePadState1.DPad.Down == ButtonState.Released);
            menuDownPressed |=
                (oldGamePadState2.DPad.Down == ButtonState.Pressed)
                && (currentGamePadState2.DPad.Down == ButtonState.Released);
            menuDownPressed |=
                (oldGamePadState3.DPad.Down == ButtonState.Pressed)
                && (currentGamePadState3.DPad.Down == ButtonState.Released);
            menuDownPressed |=
                (oldGamePadState4.DPad.Down == ButtonState.Pressed)
                && (currentGamePadState4.DPad.Down == ButtonState.Released);

            menuUpPressed |=
                (oldGamePadState1.DPad.Up == ButtonState.Pressed)
                && (currentGamePadState1.DPad.Up == ButtonState.Released);
            menuUpPressed |=
                (oldGamePadState2.DPad.Up == ButtonState.Pressed)
                && (currentGamePadState2.DPad.Up == ButtonState.Released);
            menuUpPressed |=
                (oldGamePadState3.DPad.Up == ButtonState.Pressed)
                && (currentGamePadState3.DPad.Up == ButtonState.Released);
            menuUpPressed |=
                (oldGamePadState4.DPad.Up == ButtonState.Pressed)
                && (currentGamePadState4.DPad.Up == ButtonState.Released);

            // Thumbstick moves fire when the left stick's Y crosses 0.5 away from centre. Going
            // from -0.2 to -0.7 counts as down once, and staying at -0.7 the next frame does not,
            // because the old value is no longer above -0.5.
            menuDownPressed |=
                (oldGamePadState1.ThumbSticks.Left.Y > -.5f)
                && (currentGamePadState1.ThumbSticks.Left.Y < -.5f);
            menuDownPressed |=
               (oldGamePadState2.ThumbSticks.Left.Y > -.5f)
                && (currentGamePadState2.ThumbSticks.Left.Y < -.5f);
            menuDownPressed |=
               (oldGamePadState3.ThumbSticks.Left.Y > -.5f)
                && (currentGamePadState3.ThumbSticks.Left.Y < -.5f);
            menuDownPressed |=
               (oldGamePadState4.ThumbSticks.Left.Y > -.5f)
                && (currentGamePadState4.ThumbSticks.Left.Y < -.5f);
            menuUpPressed |=
               (oldGamePadState1.ThumbSticks.Left.Y < .5f)
                && (currentGamePadState1.ThumbSticks.Left.Y > .5f);
            menuUpPressed |=
               (oldGamePadState2.ThumbSticks.Left.Y < .5f)
                && (currentGamePadState2.ThumbSticks.Left.Y > .5f);
            menuUpPressed |=
               (oldGamePadState3.ThumbSticks.Left.Y < .5f)
                && (currentGamePadState3.ThumbSticks.Left.Y > .5f);
            menuUpPressed |=
               (oldGamePadState4.ThumbSticks.Left.Y < .5f)
                && (currentGamePadState4.ThumbSticks.Left.Y > .5f);


            // Game1 is looked up from the services on each Update to reach its UI sound and
            // volume; soundUI[2] is played for both directions.
            Game1 game1Reference = (Game1)Game.Services.GetService(typeof(Game1));

            // Handle down.
            if (menuDownPressed)
            {
                SoundHelper.PlaySound(game1Reference.soundUI[2], game1Reference.soundVolume);
                selectedIndex++;

                // An index at or beyond the end, left there by a shorter list, wraps to the top.
                if (selectedIndex >= this.TextToDraw.Length)
                    selectedIndex = 0;
            }

            // Handle up.
            if (menuUpPressed)
            {
                // When up and down both fire in one frame, the two steps cancel, but the sound
                // plays twice.
                SoundHelper.PlaySound(game1Reference.soundUI[2], game1Reference.soundVolume);
                selectedIndex--;

                // Moving up from 0 gives -1, which wraps to the last item; for five items that is
                // index 4.
                if (selectedIndex == -1)
                    selectedIndex = TextToDraw.Length - 1;
            }

            // Saving the states has to come after both checks; done earlier, old and current would
            // match and no press would ever be seen.
            oldKeyboardState = keyboardState;
            oldGamePadState1 = currentGamePadState1;
            oldGamePadState2 = currentGamePadState2;
            oldGamePadState3 = currentGamePadState3;
            oldGamePadState4 = currentGamePadState4;

            base.Update(gameTime);
        }


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The background goes first so that the text is painted over it.
            drawBackground();
            drawText();

            base.Draw(gameTime);
        }

        private void drawBackground()
        {
            // calculate background DrawRectangle width and height...
            SpriteFont tempFont = regularFont;

            // The height used below is that of the widest string, not of the tallest.
            Vector2 maxDimensions = tempFont.MeasureString(TextToDraw[0]);
            int i;
            // iterate through all strings to find highest value
            for (i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 tempDimensions = tempFont.MeasureString(TextToDraw[i]);
                if (tempDimensions.X > maxDimensions.X)
                    maxDimensions = tempDimensions;
            }
            // get background source rectangle...
            Rectangle bgDrawRectangle = new Rectangle(50, 50, (int)maxDimensions.X + 50, (int)maxDimensions.Y * TextToDraw.Length + 50);

            // The source rectangle starts at (50, 50) in the texture and is 50 pixels larger than
            // the text block in each direction. With a widest string of 200 by 20 and three items
            // it is 250 by 110, and the origin (125, 55) centres it on position before spriteScale
            // is applied.
            spriteBatch.Draw(
                text_bgTexture,
                position,
                bgDrawRectangle,
                new Color(Color.White, messageAlpha),
                0.0f,
                new Vector2(bgDrawRectangle.Width / 2, bgDrawRectangle.Height / 2),
                this.spriteScale,
                SpriteEffects.None,
                1.0f
                );
        }

        private void drawText()
        {
            // find the maximum menu entry width, and the height of a single entry.
            SpriteFont tempFont = regularFont;
            // Row spacing is the height of the first string and is applied to every row.
            float regularHeight = tempFont.MeasureString(TextToDraw[0]).Y;

            Vector2 maxDimensions = tempFont.MeasureString(TextToDraw[0]);
            int i;
            Vector2 tempDimensions;
            // iterate through all strings to find highest value
            for (i = 0; i < TextToDraw.Length; i++)
            {
                tempDimensions = tempFont.MeasureString(TextToDraw[i]);
                if (tempDimensions.X > maxDimensions.X)
                    maxDimensions = tempDimensions;
            }


            // we need to start printing at the top, so move up!
            Vector2 textPosition = new Vector2(position.X, position.Y - (this.TextToDraw.Length - 1) * regularHeight / 2);

            // Rows start (count - 1) × height / 2 above position so that the block is centred on
            // it; three rows of 20 pixels sit at -20, 0 and +20.
            for (i = 0; i < TextToDraw.Length; i++)
            {
                // Draw each strings.
                String menuEntry = TextToDraw[i];

                Color color;
                if (i == SelectedIndex)
                    color = selectedColor;
                else
                    color = regularColor;

                // With centerText, each row's origin is its own half width, so every line is
                // centred on position.X. Otherwise all rows share the widest string's half width
                // and line up on a common left edge.
                if (centerText)
                    maxDimensions = tempFont.MeasureString(TextToDraw[i]);

                // A black copy, one pixel right and down, is drawn first as a drop shadow, then
                // the coloured text on top. Both use regularFont, so the selected row differs from
                // the others only by colour.
                spriteBatch.DrawString(tempFont, menuEntry, textPosition + new Vector2(1, 1), new Color(Color.Black.R, Color.Black.G, Color.Black.B, (byte)(messageAlpha * 1.7)), 0, new Vector2(maxDimensions.X / 2, maxDimensions.Y / 2), this.spriteScale, SpriteEffects.None, 1.0f);
                spriteBatch.DrawString(tempFont, menuEntry, textPosition, new Color(color.R, color.G, color.B, (byte)(messageAlpha * 1.7)), 0, new Vector2(maxDimensions.X / 2, maxDimensions.Y / 2), this.spriteScale, SpriteEffects.None, 1.0f);
              
                // Move down for the next entry.
                textPosition.Y += regularHeight;
            }
        }


        #endregion
    }
}
