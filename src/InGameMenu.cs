/*
 * Runs the pause menu over the action scene while game.actionScene.Paused is true. Each Update
 * rebuilds the six item labels so the two volume rows show current percentages, lets the
 * TextMenuComponent update, then polls the keyboard and all four gamepads. A released Enter, A or
 * Start runs the selected item through handleMenuEnter, while a held right or left nudges the
 * selected volume through handleMenuRight or handleMenuLeft. The handlers switch on
 * SelectedMenuIndex, so their case numbers follow the order of the paused item list. Nothing is
 * drawn unless an outside caller invokes DrawHUD.
 */
using System;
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
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class InGameMenu : DrawableGameComponent
    {
        /// <summary>
        /// Owns the visible list and the selection; built in the constructor, then positioned and
        /// enabled in Initialize.
        /// </summary>
        public TextMenuComponent menu;

        protected SpriteBatch spriteBatch;

        /// <summary>
        /// Typed Game1 reference holding the volumes, the scenes and the action scene's Paused
        /// flag.
        /// </summary>
        protected Game1 game;

        /// <summary>
        /// Previous input, read only by CheckEnterA to spot a press followed by a release across
        /// calls; the left and right checks read live state and never update these.
        /// </summary>
        protected KeyboardState oldKeyboardState;
        protected GamePadState oldGamePadState1;
        protected GamePadState oldGamePadState2;
        protected GamePadState oldGamePadState3;
        protected GamePadState oldGamePadState4;

        public InGameMenu(Game curGame, SpriteFont smallFont, SpriteFont largeFont, Texture2D text_bg)
            : base(curGame)
        {
            game = (Game1)curGame;
            // Starting list of five labels; Update replaces it with the six-item list on every
            // paused frame, and the handlers' indices follow that six-item list.
            string[] menuItems = { "Game Over", soundString(), musicString(), "Help", "Quit Game" };
            menu = new TextMenuComponent(game, largeFont, largeFont, text_bg, 1f, false);
            menu.SetMenuItems(menuItems);
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch)); 
        }

        protected String soundString()
        {
            // The cast truncates: a volume of 0.755 shows as "Effect Volume: 75%".
            int volumePercent = (int)(game.soundVolume * 100f);
            return "Effect Volume: " + volumePercent + "%";
        }

        protected String musicString()
        {
            int volumePercent = (int)(game.musicVolume * 100f);
            return "Music Volume: " + volumePercent + "%";
        }

        public override void Initialize()
        {
            // Centres the menu on the screen, so game.Width and game.Height must be set by the
            // time Initialize runs.
            menu.Position = new Vector2(game.Width / 2, game.Height / 2);
            menu.Visible = true;
            menu.Enabled = true;
            menu.Initialize();
            base.Initialize();
        }

        /// <summary>
        /// Index into the current item list, read by all three handlers to choose an action.
        /// </summary>
        public int SelectedMenuIndex
        {
            get
            {
                return menu.SelectedIndex;
            }
        }

        public void Reset()
        {

        }

        public override void Update(GameTime gameTime)
        {
            // While the game is running nothing here updates or reacts to input, and CheckEnterA's
            // stored states are not refreshed then.
            if (game.actionScene.Paused)
            {
                // Labels are rebuilt every frame so a volume change shows at once; indices 2 and 3
                // are the effect and music volume rows.
                string[] menuItems = { "Resume Game", "Change Players", soundString(), musicString(), "Help", "Quit Game" };
                menu.SetMenuItems(menuItems);
                menu.Update(gameTime);
                if (CheckEnterA())
                {
                    handleMenuEnter();
                }
                // Right and left are both checked in one frame, so holding both raises and then
                // lowers the selected volume by the same step.
                if (CheckMoveRight())
                {
                    handleMenuRight();
                }
                if (CheckMoveLeft())
                {
                    handleMenuLeft();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Check to see if the Return key has been pressed on the PC or the A-Button has been pressed on the XBOX 360
        /// </summary>
        private bool CheckEnterA()
        {
            // Fires on release: true only when a key or button was down on the previous call and
            // is up now, so holding it triggers once.
            GamePadState currentGamePadState = GamePad.GetState(PlayerIndex.One);
            GamePadState currentGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState currentGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState currentGamePadState4 = GamePad.GetState(PlayerIndex.Four);
            KeyboardState currentKeyboardState = Keyboard.GetState();
            // Check to see if the user has pressed the Return key or the A-Button
            bool buttonPushed = (oldKeyboardState.IsKeyDown(Keys.Enter) && currentKeyboardState.IsKeyUp(Keys.Enter));
            buttonPushed |= (oldGamePadState1.Buttons.A == ButtonState.Pressed && currentGamePadState.Buttons.A == ButtonState.Released);
            buttonPushed |= (oldGamePadState2.Buttons.A == ButtonState.Pressed && currentGamePadState2.Buttons.A == ButtonState.Released);
            buttonPushed |= (oldGamePadState3.Buttons.A == ButtonState.Pressed && currentGamePadState3.Buttons.A == ButtonState.Released);
            buttonPushed |= (oldGamePadState4.Buttons.A == ButtonState.Pressed && currentGamePadState4.Buttons.A == ButtonState.Released);

            // Start counts as confirm too. Game1 pauses on Start's release, so the press that
            // paused the game is not seen here and does not select an item.
            buttonPushed |= (oldGamePadState1.Buttons.Start == ButtonState.Pressed && currentGamePadState.Buttons.Start == ButtonState.Released);
            buttonPushed |= (oldGamePadState2.Buttons.Start == ButtonState.Pressed && currentGamePadState2.Buttons.Start == ButtonState.Released);
            buttonPushed |= (oldGamePadState3.Buttons.Start == ButtonState.Pressed && currentGamePadState3.Buttons.Start == ButtonState.Released);
            buttonPushed |= (oldGamePadState4.Buttons.Start == ButtonState.Pressed && currentGamePadState4.Buttons.Start == ButtonState.Released);

            // Stored on every call, whatever the result, so the next call compares against this
            // frame's input.
            oldKeyboardState = currentKeyboardState;
            oldGamePadState1 = currentGamePadState;
            oldGamePadState2 = currentGamePadState2;
            oldGamePadState3 = currentGamePadState3;
            oldGamePadState4 = currentGamePadState4;

            return buttonPushed;
        }

        /// <summary>
        /// Check to see if the right key (right arrow or left thumb-stick to the right) has been pressed
        /// </summary>
        private bool CheckMoveRight()
        {
            // Get the state of the game-pad and keyboard
            GamePadState currentGamePadState = GamePad.GetState(PlayerIndex.One);
            GamePadState currentGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState currentGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState currentGamePadState4 = GamePad.GetState(PlayerIndex.Four);
            KeyboardState currentKeyboardState = Keyboard.GetState();
            // Check to see if the user has hit the right arrow on the keyboard
            // or the right on the D-Pad
            bool buttonPushed = currentKeyboardState.IsKeyDown(Keys.Right);
            // Level-triggered, unlike CheckEnterA: it stays true every frame the input is held,
            // with 0.2 as the stick dead zone; IsConnected keeps an unplugged pad's state out.
            buttonPushed |= currentGamePadState.IsConnected && currentGamePadState.ThumbSticks.Left.X > .2f;
            buttonPushed |= currentGamePadState2.IsConnected && currentGamePadState2.ThumbSticks.Left.X > .2f;
            buttonPushed |= currentGamePadState3.IsConnected && currentGamePadState3.ThumbSticks.Left.X > .2f;
            buttonPushed |= currentGamePadState4.IsConnected && currentGamePadState4.ThumbSticks.Left.X > .2f;
            buttonPushed |= currentGamePadState.IsConnected && currentGamePadState.DPad.Right == ButtonState.Pressed;
            buttonPushed |= currentGamePadState2.IsConnected && currentGamePadState2.DPad.Right == ButtonState.Pressed;
            buttonPushed |= currentGamePadState3.IsConnected && currentGamePadState3.DPad.Right == ButtonState.Pressed;
            buttonPushed |= currentGamePadState4.IsConnected && currentGamePadState4.DPad.Right == ButtonState.Pressed;
            return buttonPushed;
        }

        /// <summary>
        /// Check to see if the left key (left arrow or left thumb-stick to the left) has been pressed
        /// </summary>
        private bool CheckMoveLeft()
        {
            // Get the state of the game-pad and keyboard
            GamePadState currentGamePadState = GamePad.GetState(PlayerIndex.One);
            GamePadState currentGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState currentGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState currentGamePadState4 = GamePad.GetState(PlayerIndex.Four);
            KeyboardState currentKeyboardState = Keyboard.GetState();
            // Check to see if the user has hit the left arrow on the keyboard
            // or the left on the D-Pad
            bool buttonPushed = currentKeyboardState.IsKeyDown(Keys.Left);
            // Mirror of CheckMoveRight, using the stick past -0.2 or the D-pad left.
            buttonPushed |= currentGamePadState.IsConnected && currentGamePadState.ThumbSticks.Left.X < -.2f;
            buttonPushed |= currentGamePadState2.IsConnected && currentGamePadState2.ThumbSticks.Left.X < -.2f;
            buttonPushed |= currentGamePadState3.IsConnected && currentGamePadState3.ThumbSticks.Left.X < -.2f;
            buttonPushed |= currentGamePadState4.IsConnected && currentGamePadState4.ThumbSticks.Left.X < -.2f;
            buttonPushed |= currentGamePadState.IsConnected && currentGamePadState.DPad.Left == ButtonState.Pressed;
            buttonPushed |= currentGamePadState2.IsConnected && currentGamePadState2.DPad.Left == ButtonState.Pressed;
            buttonPushed |= currentGamePadState3.IsConnected && currentGamePadState3.DPad.Left == ButtonState.Pressed;
            buttonPushed |= currentGamePadState4.IsConnected && currentGamePadState4.DPad.Left == ButtonState.Pressed;
            return buttonPushed;
        }

        protected void handleMenuEnter()
        {
            // Cases follow the paused list: 0 Resume Game, 1 Change Players, 2 and 3 the volume
            // rows (nothing happens on confirm), 4 Help, 5 Quit Game.
            switch (SelectedMenuIndex)
            {
                case 0:
                    game.actionScene.Paused = false;
                    // Applies the music volume, possibly changed in this menu, to MediaPlayer as
                    // play resumes.
                    MediaPlayer.Volume = game.musicVolume;
                    break;
                case 1:
                    game.ShowScene(game.choosePlayersScene);
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    game.ShowScene(game.helpScene);
                    break;
                case 5:
                    // Paused is cleared before leaving, so the action scene is not left paused;
                    // music then stops and the start scene is shown.
                    game.actionScene.Paused = false;
                    MediaPlayer.Stop();
                    game.ShowScene(game.startScene);
                    break;
            }
        }

        protected void handleMenuLeft()
        {
            switch (SelectedMenuIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    // Each held frame lowers the effect volume by 0.005, clamped at 0; going from
                    // 1.0 down to 0 takes 200 frames of holding.
                    game.soundVolume = game.soundVolume - 0.005f;
                    if (game.soundVolume < 0.0f)
                    {
                        game.soundVolume = 0.0f;
                    }
                    break;
                case 3:
                    // Music volume steps the same way; within this class the new value reaches
                    // MediaPlayer only through Resume Game.
                    game.musicVolume = game.musicVolume - 0.005f;
                    if (game.musicVolume < 0.0f)
                    {
                        game.musicVolume = 0.0f;
                    }
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }
        }

        protected void handleMenuRight()
        {
            switch (SelectedMenuIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    // Raises by 0.005 per held frame, clamped at 1.0; from 0.5 it takes 100 frames
                    // to reach full volume.
                    game.soundVolume = game.soundVolume + 0.005f;
                    if (game.soundVolume > 1.0f)
                    {
                        game.soundVolume = 1.0f;
                    }
                    break;
                case 3:
                    game.musicVolume = game.musicVolume + 0.005f;
                    if (game.musicVolume > 1.0f)
                    {
                        game.musicVolume = 1.0f;
                    }
                    break;
                case 4:
                    break;
                case 5:
                    break;
            }
        }

        /// <summary>
        /// Draws nothing; the menu is drawn only through DrawHUD.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
        }

        /// <summary>
        /// Draws the menu through its own Draw only while paused; base.Draw runs either way.
        /// </summary>
        public void DrawHUD(GameTime gameTime){
            if (game.actionScene.Paused)
            {
                menu.Draw(gameTime);
            }
            base.Draw(gameTime);
        }

    }
}
