using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo
{
    /// <summary>
    /// The four player slots of the ChoosePlayersScene, and its input, since Game1 has none for
    /// that scene. Player N joins with A on pad N, player 1 also with Enter; a player who has
    /// joined leaves with B (Escape for player 1). A or Enter from a joined player, or Start on
    /// any pad, goes on to the skill level once at least one player has joined. B or Escape from
    /// a player who has not joined, or Back on any pad, returns to the start menu, or to the game
    /// when the scene was opened from the pause menu. Joining sets game.player1Enabled to
    /// player4Enabled, which ActionScene.ReInit reads when the next game starts; in a running
    /// game the player also enters or leaves that game at once.
    /// </summary>
    public class ChoosePlayersMenu : DrawableGameComponent
    {
        #region Declarations

        private Game1 game;
        protected SpriteBatch spriteBatch;
        protected SpriteFont smallFont;
        protected SpriteFont largeFont;
        protected Texture2D choosePlayerSelectedTexture;

        // Pads fire on press and keys on release, as in Game1's scene handlers, so the release of
        // a key that acted here is not read again by the next scene.
        protected KeyboardState oldKeyboardState;
        protected GamePadState[] oldGamePadStates = new GamePadState[4];

        // False until the first Update after the scene is shown. That Update only takes the
        // input, so the press that opened the scene does not also join a player.
        private bool active;

        private static readonly PlayerIndex[] playerIndices = { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };

        #endregion

        public ChoosePlayersMenu(Game1 curGame, SpriteFont small, SpriteFont large, Texture2D choosePlayerSelected)
            : base(curGame)
        {
            game = curGame;
            smallFont = small;
            largeFont = large;
            choosePlayerSelectedTexture = choosePlayerSelected;
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState[] gamePadStates = new GamePadState[4];
            for (int i = 0; i < 4; i++)
            {
                gamePadStates[i] = GamePad.GetState(playerIndices[i]);
            }

            if (active)
            {
                bool confirm = false;
                bool back = false;
                for (int i = 0; i < 4; i++)
                {
                    bool hitA = oldGamePadStates[i].Buttons.A != ButtonState.Pressed && gamePadStates[i].Buttons.A == ButtonState.Pressed;
                    bool hitB = oldGamePadStates[i].Buttons.B != ButtonState.Pressed && gamePadStates[i].Buttons.B == ButtonState.Pressed;
                    if (i == 0)
                    {
                        hitA |= oldKeyboardState.IsKeyDown(Keys.Enter) && keyboardState.IsKeyUp(Keys.Enter);
                        hitB |= oldKeyboardState.IsKeyDown(Keys.Escape) && keyboardState.IsKeyUp(Keys.Escape);
                    }

                    if (hitA && isPlayerEnabled(i))
                    {
                        confirm = true;
                    }
                    else if (hitA)
                    {
                        SoundHelper.PlaySound(game.soundUI[7], game.soundVolume);
                        setPlayerEnabled(i, true);
                    }

                    if (hitB && isPlayerEnabled(i))
                    {
                        SoundHelper.PlaySound(game.soundUI[2], game.soundVolume);
                        setPlayerEnabled(i, false);
                    }
                    else if (hitB)
                    {
                        back = true;
                    }

                    confirm |= oldGamePadStates[i].Buttons.Start != ButtonState.Pressed && gamePadStates[i].Buttons.Start == ButtonState.Pressed;
                    back |= oldGamePadStates[i].Buttons.Back != ButtonState.Pressed && gamePadStates[i].Buttons.Back == ButtonState.Pressed;
                }

                if (confirm)
                {
                    if (game.player1Enabled || game.player2Enabled || game.player3Enabled || game.player4Enabled)
                    {
                        SoundHelper.PlaySound(game.soundUI[3], game.soundVolume);
                        game.ShowScene(game.skillLevelScene);
                    }
                    else
                    {
                        SoundHelper.PlaySound(game.soundUI[0], 0.5f);
                    }
                }
                else if (back)
                {
                    SoundHelper.PlaySound(game.soundUI[3], game.soundVolume);
                    // Only the start scene clears gameInProgress, so it is still set when the
                    // scene was opened from the pause menu.
                    if (game.gameInProgress)
                    {
                        game.ShowScene(game.actionScene);
                    }
                    else
                    {
                        game.ShowScene(game.startScene);
                    }
                }
            }

            oldKeyboardState = keyboardState;
            oldGamePadStates = gamePadStates;
            active = game.activeScene == game.choosePlayersScene;

            base.Update(gameTime);
        }

        private bool isPlayerEnabled(int player)
        {
            switch (player)
            {
                case 0: return game.player1Enabled;
                case 1: return game.player2Enabled;
                case 2: return game.player3Enabled;
                default: return game.player4Enabled;
            }
        }

        private void setPlayerEnabled(int player, bool value)
        {
            switch (player)
            {
                case 0: game.player1Enabled = value; break;
                case 1: game.player2Enabled = value; break;
                case 2: game.player3Enabled = value; break;
                default: game.player4Enabled = value; break;
            }

            // In a running game a player who joins is started the way ReInit starts one for a new
            // game, and one who leaves is taken out of it.
            if (game.gameInProgress)
            {
                Player thePlayer = ((PlayerManager)Game.Services.GetService(typeof(PlayerManager))).GetPlayer(playerIndices[player]);
                if (value)
                {
                    thePlayer.Reset();
                    thePlayer.exists = true;
                }
                else
                {
                    thePlayer.destroyObject();
                }
            }
        }

        /// <summary>
        /// Draws into the caller's open sprite batch: four slots side by side across the middle of
        /// the screen, the selected texture behind each player who has joined.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            drawText(largeFont, "Choose Players", new Vector2(game.Width / 2, game.Height / 2 - 200), Color.White);

            for (int i = 0; i < 4; i++)
            {
                Vector2 slot = new Vector2(game.Width / 2 + (i * 2 - 3) * 125, game.Height / 2);
                if (isPlayerEnabled(i))
                {
                    spriteBatch.Draw(choosePlayerSelectedTexture, slot, null, Color.White, 0, new Vector2(choosePlayerSelectedTexture.Width / 2, choosePlayerSelectedTexture.Height / 2), 1.0f, SpriteEffects.None, 1f);
                    drawText(largeFont, "Player " + (i + 1), slot - new Vector2(0, 20), Color.White);
                    drawText(smallFont, "Ready", slot + new Vector2(0, 25), Color.White);
                }
                else
                {
                    drawText(largeFont, "Player " + (i + 1), slot - new Vector2(0, 20), Color.Gray);
                    drawText(smallFont, i == 0 ? "A / Enter to join" : "A to join", slot + new Vector2(0, 25), Color.Gray);
                }
            }

            drawText(smallFont, "B / Escape to leave    Start, or A / Enter again, to continue    Back to return", new Vector2(game.Width / 2, game.Height / 2 + 200), Color.White);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Centred on position, over a black copy one pixel down-right as a drop shadow.
        /// </summary>
        private void drawText(SpriteFont font, String text, Vector2 position, Color color)
        {
            Vector2 origin = font.MeasureString(text) / 2;
            spriteBatch.DrawString(font, text, position + new Vector2(1, 1), Color.Black, 0, origin, 1.0f, SpriteEffects.None, 1f);
            spriteBatch.DrawString(font, text, position, color, 0, origin, 1.0f, SpriteEffects.None, 1f);
        }
    }
}
