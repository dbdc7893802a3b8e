/*
 * Draws the end-of-game panel over the action scene once game.actionScene.GameOver is set. The
 * panel has a see-through backdrop centred on the screen, a title, a subtitle naming skill level,
 * mode and round, the final scores ranked highest first, and a prompt. Draw and Update draw
 * nothing, so an outside caller must call DrawHUD each frame. That caller must already have the
 * shared SpriteBatch from Game.Services between Begin and End, because no method here calls
 * either. DrawHUD calls drawScores, which reads each enabled player's score from PlayerManager and
 * hands the winner line to TextManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SolnoVo.Core;

namespace SolnoVo
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class GameOverScreen : DrawableGameComponent
    {
        /// <summary>
        /// Never assigned. The panel draws through spriteBatch, drawText and TextManager instead.
        /// </summary>
        public TextMenuComponent menu;

        /// <summary>
        /// Shared batch fetched once from Game.Services in the constructor; drawText and drawScores
        /// draw into it without calling Begin or End.
        /// </summary>
        protected SpriteBatch spriteBatch;

        /// <summary>
        /// Panel backdrop; DrawHUD uses only its top-left 370 by 250 pixel region.
        /// </summary>
        private Texture2D menu_bgTexture;

        /// <summary>
        /// Typed Game1 reference, giving access to screen size, game mode, skill level, enabled
        /// players and the action scene's GameOver flag.
        /// </summary>
        protected Game1 game;

        /// <summary>
        /// Large font passed to the constructor; used for the title, subtitle, prompt and the score
        /// numbers.
        /// </summary>
        protected SpriteFont font;

        protected KeyboardState oldKeyboardState;
        protected GamePadState oldGamePadState1;
        protected GamePadState oldGamePadState2;
        protected GamePadState oldGamePadState3;
        protected GamePadState oldGamePadState4;

        public GameOverScreen(Game curGame, SpriteFont smallFont, SpriteFont largeFont, Texture2D menu_bg) : base(curGame)
        {
            // Starts hidden, so the framework skips its Draw; this screen's output comes only from
            // DrawHUD.
            Visible = false;

            // Throws InvalidCastException if the game passed in is not a Game1.
            game = (Game1)curGame;
            menu_bgTexture = menu_bg;
            font = largeFont;
            // The lookup happens once here, so the SpriteBatch must already be registered with
            // Game.Services when this screen is constructed; otherwise the field stays null.
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch)); 
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void Reset()
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws nothing; all of the panel is drawn by DrawHUD when a caller invokes it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            
        }

        /// <summary>
        /// Must be called while the shared batch is between Begin and End. When the game is not
        /// over it draws nothing of its own but still calls base.Draw.
        /// </summary>
        public void DrawHUD(GameTime gameTime){
            if (game.actionScene.GameOver)
            {
                SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
                // Source rectangle and origin are both based on the 370 by 250 region, so the
                // origin (185, 125) puts the panel's centre on the screen centre; an alpha of 200
                // out of 255 leaves it slightly see-through.
                spriteBatch.Draw(menu_bgTexture,
                    new Vector2(game.Width / 2, game.Height / 2),
                    new Rectangle(0, 0, 370, 250),
                    new Color(Color.White, 200),
                    0f,
                    new Vector2(370 / 2, 250 / 2),
                    1f,
                    SpriteEffects.None, 0);

                // Rows sit relative to the screen centre: title 100 above, subtitle 75 above,
                // score slots from 40 above to 80 below, prompt 100 below.
                drawText(new Vector2(game.Width / 2, game.Height / 2 - 100), "Game Over", 1f);
                // RoundManager is looked up on every call; only its roundNum is used, in the
                // subtitle.
                RoundManager roundManager = (RoundManager)Game.Services.GetService(typeof(RoundManager)); 
                string gameType = "";
                // Only Defense and Survival have names. Any other value leaves the mode blank in the
                // subtitle.
                if (game.gameType == (int)GameType.Defense)
                {
                    gameType = "Defense";
                }
                if (game.gameType == (int)GameType.Survival)
                {
                    gameType = "Survival";
                }

                // skillLevel 0 to 3 picks Easy, Normal, Hard or Nightmare; any other value draws
                // no subtitle at all. Example: skillLevel 2, Survival mode and roundNum 7 give
                // "Hard Survival - Round 7" at three-quarter scale.
                if (game.skillLevel == 0)
                {
                    drawText(new Vector2(game.Width / 2, game.Height / 2 - 75), "Easy " + gameType + " - Round " + roundManager.roundNum, .75f);
                }
                if (game.skillLevel == 1)
                {
                    drawText(new Vector2(game.Width / 2, game.Height / 2 - 75), "Normal " + gameType + " - Round " + roundManager.roundNum, .75f);
                }
                if (game.skillLevel == 2)
                {
                    drawText(new Vector2(game.Width / 2, game.Height / 2 - 75), "Hard " + gameType + " - Round " + roundManager.roundNum, .75f);
                }
                if (game.skillLevel == 3)
                {
                    drawText(new Vector2(game.Width / 2, game.Height / 2 - 75), "Nightmare " + gameType + " - Round " + roundManager.roundNum, .75f);
                }

                // draw scores
                drawScores(gameTime);

                // Prompt text only; no method in this class reads input.
                drawText(new Vector2(game.Width / 2, game.Height / 2 + 100), "Press Start...", .5f);

            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Ranks the enabled players by score and draws each score in its player's colour (1 red, 2
        /// blue, 3 green, 4 yellow) in successive slots, highest first. The top scorer also gets a
        /// "did the most damage" line through TextManager. Scores are truncated to int for display.
        /// </summary>
        protected void drawScores(GameTime gameTime)
        {
            // Four fixed slots, one per possible player, 40 pixels apart; count indexes the next
            // free slot and only grows when a score is drawn.
            Vector2[] drawLocations = new Vector2[]{
                new Vector2(game.Width / 2, game.Height / 2 - 40),
                new Vector2(game.Width / 2, game.Height / 2),
                new Vector2(game.Width / 2, game.Height / 2 + 40),
                new Vector2(game.Width / 2, game.Height / 2 + 80),
            };

            int count = 0;
            PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));

            // Holds the scores of enabled players only, in player order. Its length equals
            // playersInGame, and that count guards every scores[k] read below.
            List<float> scores = new List<float>();
            // Drawn flags make each player appear once even when scores tie: a later place with
            // the same value skips players already drawn and takes the next matching one.
            bool p1_drawn = false;
            bool p2_drawn = false;
            bool p3_drawn = false;
            bool p4_drawn = false;

            int playersInGame = 0;
            if (game.player1Enabled)
            {
                playersInGame++;
                scores.Add(playerManager.GetPlayer(PlayerIndex.One).score);
            }
            if (game.player2Enabled)
            {
                playersInGame++;
                scores.Add(playerManager.GetPlayer(PlayerIndex.Two).score);
            }
            if (game.player3Enabled)
            {
                playersInGame++;
                scores.Add(playerManager.GetPlayer(PlayerIndex.Three).score);
            }
            if (game.player4Enabled)
            {
                playersInGame++;
                scores.Add(playerManager.GetPlayer(PlayerIndex.Four).score);
            }
            // Sort then Reverse leaves the list highest first, so scores[0] is first place.
            // Example: players 1, 2 and 3 with 120, 300 and 300 give [300, 300, 120].
            scores.Sort();
            scores.Reverse();
                       
            // Skipped when no player is enabled, so neither the slots nor TextManager are touched
            // then.
            if (playersInGame > 0)
            {
                // One-element array because updateText receives the message lines as an array.
                string[] winnerMessage = { ""};
                Color winnerColor = Color.White;
	            // Walks players 1 to 4 in order and stops at the first enabled, undrawn player
	            // whose score equals scores[0], so on a tie the lowest-numbered player is named
	            // the winner. In the example, player 1's 120 fails and player 2's 300 is drawn
	            // blue in slot 0 with the player 2 message.
	            for (int j =0; j < 4; j++)
	            {
		            if (j == 0)
		            {
			            if (game.player1Enabled && scores[0] == playerManager.GetPlayer(PlayerIndex.One).score && !p1_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.One).score, drawLocations[count], Color.Red, false, true);
				            count++;
                            winnerMessage[0] = "Player 1 did the most damage!";
                            winnerColor = Color.Red;
				            p1_drawn = true;
				            break;
			            }
		            }
		
		            if (j == 1)
		            {
			            if (game.player2Enabled && scores[0] == playerManager.GetPlayer(PlayerIndex.Two).score && !p2_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Two).score, drawLocations[count], Color.Blue, false, true);
				            count++;
                            winnerMessage[0] = "Player 2 did the most damage!";
                            winnerColor = Color.Blue;
				            p2_drawn = true;
				            break;
			            }
		            }

		            if (j == 2)
		            {
			            if (game.player3Enabled && scores[0] == playerManager.GetPlayer(PlayerIndex.Three).score && !p3_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Three).score, drawLocations[count], new Color(0,255,0), false, true);
				            count++;
                            winnerMessage[0] = "Player 3 did the most damage!";
                            winnerColor = new Color(0, 255, 0);
				            p3_drawn = true;
				            break;
			            }
		            }

                    if (j == 3)
		            {
			            if (game.player4Enabled && scores[0] == playerManager.GetPlayer(PlayerIndex.Four).score && !p4_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Four).score, drawLocations[count], Color.Yellow, false, true);
				            count++;
                            winnerMessage[0] = "Player 4 did the most damage!";
                            winnerColor = Color.Yellow;
				            p4_drawn = true;
				            break;
			            }
		            }
	            }

                // The winner line goes at a fixed y of 550 rather than relative to the screen
                // height; the last argument is 500 with several players and 0 with one.
                TextManager textManager = (TextManager)Game.Services.GetService(typeof(TextManager));
                if (playersInGame > 1)
                {
                    textManager.updateText(0, new Vector2(game.Width / 2, 550), winnerMessage, winnerColor, 500);
                }
                else
                {
                    textManager.updateText(0, new Vector2(game.Width / 2, 550), winnerMessage, winnerColor, 0);
                }
                // Drawn straight away, inside this same call, after the winner text has been set.
                textManager.DrawHUD(gameTime);
            }

            // draw 2nd place
            if (playersInGame > 1)
            {
                // Second place repeats the scan with scores[1]. In the example player 2 is already
                // flagged, so player 3's tied 300 is drawn green in slot 1.
                for (int j = 0; j < 4; j++)
	            {
		            if (j == 0)
		            {
			            if (game.player1Enabled && scores[1] == playerManager.GetPlayer(PlayerIndex.One).score && !p1_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.One).score, drawLocations[count], Color.Red, false, true);
				            count++;
				            p1_drawn = true;
				            break;
			            }
		            }
		
		            if (j == 1)
		            {
			            if (game.player2Enabled && scores[1] == playerManager.GetPlayer(PlayerIndex.Two).score && !p2_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Two).score, drawLocations[count], Color.Blue, false, true);
				            count++;
				            p2_drawn = true;
				            break;
			            }
		            }

		            if (j == 2)
		            {
			            if (game.player3Enabled && scores[1] == playerManager.GetPlayer(PlayerIndex.Three).score && !p3_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Three).score, drawLocations[count], new Color(0,255,0), false, true);
				            count++;
				            p3_drawn = true;
				            break;
			            }
		            }

                    if (j == 3)
		            {
			            if (game.player4Enabled && scores[1] == playerManager.GetPlayer(PlayerIndex.Four).score && !p4_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Four).score, drawLocations[count], Color.Yellow, false, true);
				            count++;
				            p4_drawn = true;
				            break;
			            }
		            }
	            }
            }

            // draw 3rd place
            if (playersInGame > 2)
	        {
                // Third place uses scores[2]; in the example only player 1 is left, and its 120 is
                // drawn red in slot 2.
                for (int j = 0; j < 4; j++)
	            {
		            if (j == 0)
		            {
			            if (game.player1Enabled && scores[2] == playerManager.GetPlayer(PlayerIndex.One).score && !p1_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.One).score, drawLocations[count], Color.Red, false, true);
				            count++;
				            p1_drawn = true;
				            break;
			            }
		            }
		
		            if (j == 1)
		            {
			            if (game.player2Enabled && scores[2] == playerManager.GetPlayer(PlayerIndex.Two).score && !p2_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Two).score, drawLocations[count], Color.Blue, false, true);
				            count++;
				            p2_drawn = true;
				            break;
			            }
		            }

		            if (j == 2)
		            {
			            if (game.player3Enabled && scores[2] == playerManager.GetPlayer(PlayerIndex.Three).score && !p3_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Three).score, drawLocations[count], new Color(0,255,0), false, true);
				            count++;
				            p3_drawn = true;
				            break;
			            }
		            }

                    if (j == 3)
		            {
			            if (game.player4Enabled && scores[2] == playerManager.GetPlayer(PlayerIndex.Four).score && !p4_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Four).score, drawLocations[count], Color.Yellow, false, true);
				            count++;
				            p4_drawn = true;
				            break;
			            }
		            }
	            }    
	        }

            // draw 4th place
	        if (playersInGame > 3)
	        {
                // Fourth place needs all four players enabled and uses scores[3]; count then
                // reaches 4, after the last slot.
                for (int j = 0; j < 4; j++)
	            {
		            if (j == 0)
		            {
			            if (game.player1Enabled && scores[3] == playerManager.GetPlayer(PlayerIndex.One).score && !p1_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.One).score, drawLocations[count], Color.Red, false, true);
				            count++;
				            p1_drawn = true;
				            break;
			            }
		            }
		
		            if (j == 1)
		            {
			            if (game.player2Enabled && scores[3] == playerManager.GetPlayer(PlayerIndex.Two).score && !p2_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Two).score, drawLocations[count], Color.Blue, false, true);
				            count++;
				            p2_drawn = true;
				            break;
			            }
		            }

		            if (j == 2)
		            {
			            if (game.player3Enabled && scores[3] == playerManager.GetPlayer(PlayerIndex.Three).score && !p3_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Three).score, drawLocations[count], new Color(0,255,0), false, true);
				            count++;
				            p3_drawn = true;
				            break;
			            }
		            }

                    if (j == 3)
		            {
			            if (game.player4Enabled && scores[3] == playerManager.GetPlayer(PlayerIndex.Four).score && !p4_drawn)
			            {
				            SpriteBatchExtensions.DrawInt32(spriteBatch, font, (int)playerManager.GetPlayer(PlayerIndex.Four).score, drawLocations[count], Color.Yellow, false, true);
				            count++;
				            p4_drawn = true;
				            break;
			            }
		            }
	            }
	        }
        }

        /// <summary>
        /// Centres the text on position. The origin is half the unscaled measured size and
        /// DrawString scales around the origin, so any Scale keeps the text centred. A black copy
        /// one pixel down and right is drawn first, so the white copy sits on a drop shadow.
        /// </summary>
        protected void drawText(Vector2 position, String TextToDraw, float Scale)
        {
            float width = font.MeasureString(TextToDraw).X;
            float height = font.MeasureString(TextToDraw).Y;
            Vector2 origin = new Vector2(width / 2, height / 2);
            spriteBatch.DrawString(font, TextToDraw,
            new Vector2(position.X + 1, position.Y + 1),
            Color.Black, 0.0f, origin, Scale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(font, TextToDraw,
            new Vector2(position.X, position.Y),
            Color.White, 0.0f, origin, Scale, SpriteEffects.None, 0.0f);
        }
    }
}
