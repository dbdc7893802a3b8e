/*
 * Draws the heads-up display for up to four players. For each player whose exists flag is set it
 * draws a translucent panel centred on a fixed screen position, the player's money as a whole
 * number, and a strip of power-up icons. Every image comes from one shared texture atlas whose
 * source rectangles are fixed in the constructor and defineFrames. drawPowerUps first counts the
 * active power-ups, then lays out a bracketed strip centred on the player's column and fills it
 * from left to right. Draw is empty, so all output comes from DrawHUD, which calls neither Begin
 * nor End and so needs the shared SpriteBatch to be begun already.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SolnoVo
{
    public class Score : DrawableGameComponent
    {
        /// <summary>
        /// Taken from the game services in the constructor, so a SpriteBatch must be registered
        /// there before a Score is built.
        /// </summary>
        protected SpriteBatch spriteBatch; // how the game object will draw itself
        protected int value; // should always start at zero when created
        protected int power;
        protected Game1 game;

        // texture setup
        protected Texture2D texture;
        /// <summary>
        /// Used for the money, the FPS line and the flare count.
        /// </summary>
        protected readonly SpriteFont font;
        /// <summary>
        /// Used only for the FPS text; the money and flare count are drawn in white.
        /// </summary>
        protected readonly Color fontColor;

        /// <summary>
        /// 40x40 icon cells in the atlas. They are drawn at 0.75 scale around their centre (20,
        /// 20).
        /// </summary>
        protected Rectangle spreaderFrame;
        protected Rectangle laserFrame;
        protected Rectangle rocketFrame;
        protected Rectangle shieldFrame;
        protected Rectangle flareFrame;

        /// <summary>
        /// Indexed by player 0 to 3. Each player's pieces sit 50 pixels lower in the atlas than the
        /// previous player's.
        /// </summary>
        protected Rectangle[] openFrame;
        protected Rectangle[] overlayFrame;
        protected Rectangle[] dividerFrame;
        protected Rectangle[] closeFrame;

        // init
        public Score(Game curGame, ref Texture2D theTexture, SpriteFont font, Color fontColor)
            : base(curGame)
        {
            game = (Game1)curGame;
            texture = theTexture;
            this.font = font;
            this.fontColor = fontColor;

            // The constructor fetches the SpriteBatch once and keeps it for all later drawing.
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            spreaderFrame = new Rectangle(150, 0, 40, 40);
            laserFrame = new Rectangle(190, 40, 40, 40);
            rocketFrame = new Rectangle(150, 40, 40, 40);
            shieldFrame = new Rectangle(150, 80, 40, 40);
            flareFrame = new Rectangle(190, 0, 40, 40);

            defineFrames();
        }
        /// <summary>
        /// The opening, overlay and closing pieces are 30x50 and the divider is 2x50. Within a row
        /// they sit side by side in the atlas in the order open, overlay, divider, close.
        /// </summary>
        private void defineFrames()
        {
            openFrame = new Rectangle[4];
            closeFrame = new Rectangle[4];
            overlayFrame = new Rectangle[4];
            dividerFrame = new Rectangle[4];

            openFrame[0] = new Rectangle(886, 500, 30, 50);
            openFrame[1] = new Rectangle(886, 550, 30, 50);
            openFrame[2] = new Rectangle(886, 600, 30, 50);
            openFrame[3] = new Rectangle(886, 650, 30, 50);

            closeFrame[0] = new Rectangle(979, 500, 30, 50);
            closeFrame[1] = new Rectangle(979, 550, 30, 50);
            closeFrame[2] = new Rectangle(979, 600, 30, 50);
            closeFrame[3] = new Rectangle(979, 650, 30, 50);

            overlayFrame[0] = new Rectangle(916, 500, 30, 50);
            overlayFrame[1] = new Rectangle(916, 550, 30, 50);
            overlayFrame[2] = new Rectangle(916, 600, 30, 50);
            overlayFrame[3] = new Rectangle(916, 650, 30, 50);

            dividerFrame[0] = new Rectangle(946, 500, 2, 50);
            dividerFrame[1] = new Rectangle(946, 550, 2, 50);
            dividerFrame[2] = new Rectangle(946, 600, 2, 50);
            dividerFrame[3] = new Rectangle(946, 650, 2, 50);
        }
        #region DrawObjects
        /// <summary>
        /// Nothing is drawn in the normal draw pass; the HUD is drawn only through DrawHUD.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }
        public void DrawHUD(GameTime gameTime)
        {
            PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            // White at 75% alpha, so the game shows through the panels.
            Color hudColor = new Color(Color.White, 0.75f);
            // Player One
            Player tempPlayer = playerManager.GetPlayer(PlayerIndex.One);
            // HUD
            if (tempPlayer.exists)
            {
                // The origin is set to the panel's centre, so the panel is centred on (200, 100),
                // which is also where the score is drawn.
                Rectangle hudDefinition = new Rectangle(828, 841, 196, 47);
                Vector2 hudOrigin = new Vector2(hudDefinition.Width / 2f, hudDefinition.Height / 2f);
                spriteBatch.Draw(texture, new Vector2(200, 100), hudDefinition, hudColor, 0, hudOrigin, 1, SpriteEffects.None, 0);

                drawPlayerScore(new Vector2(200, 100), tempPlayer.money);
                // Player one's power-up strip is drawn 50 pixels below the panel's centre, at y
                // 150.
                drawPowerUps(0);
            }
            // Player Two
            tempPlayer = playerManager.GetPlayer(PlayerIndex.Two);
            // HUD
            if (tempPlayer.exists)
            {
                // Each player has its own atlas region for the panel. The four panels form a grid:
                // x 200 on the left and 1080 on the right, y 100 on top and 620 below.
                Rectangle hudDefinition = new Rectangle(828, 888, 196, 44);
                Vector2 hudOrigin = new Vector2(hudDefinition.Width / 2f, hudDefinition.Height / 2f);
                spriteBatch.Draw(texture, new Vector2(1080, 100), hudDefinition, hudColor, 0, hudOrigin, 1, SpriteEffects.None, 0);

                drawPlayerScore(new Vector2(1080, 100), tempPlayer.money);
                // The bottom players' strips sit 50 pixels above their panels, at y 570, so they
                // face the middle of the screen.
                drawPowerUps(1);
            }
            // Player Three
            tempPlayer = playerManager.GetPlayer(PlayerIndex.Three);
            // HUD
            if (tempPlayer.exists)
            {
                Rectangle hudDefinition = new Rectangle(828, 933, 196, 45);
                Vector2 hudOrigin = new Vector2(hudDefinition.Width / 2f, hudDefinition.Height / 2f);
                spriteBatch.Draw(texture, new Vector2(200, 620), hudDefinition, hudColor, 0, hudOrigin, 1, SpriteEffects.None, 0);

                drawPlayerScore(new Vector2(200, 620), tempPlayer.money);
                drawPowerUps(2);
            }
            // Player Four
            tempPlayer = playerManager.GetPlayer(PlayerIndex.Four);
            // HUD
            if (tempPlayer.exists)
            {
                Rectangle hudDefinition = new Rectangle(828, 978, 196, 47);
                Vector2 hudOrigin = new Vector2(hudDefinition.Width / 2f, hudDefinition.Height / 2f);
                spriteBatch.Draw(texture, new Vector2(1080, 620), hudDefinition, hudColor, 0, hudOrigin, 1, SpriteEffects.None, 0);

                drawPlayerScore(new Vector2(1080, 620), tempPlayer.money);
                drawPowerUps(3);
            }

            // FPS counter
            Vector2 fpsPosition = new Vector2(200, 250);
            // glyphHeight is the full height of one "x" glyph. The text sits two glyph heights
            // below fpsPosition, with a black copy 1 pixel right and down as a shadow.
            if (game.calculateFPS)
            {
                string s = "x";
                float glyphHeight = font.MeasureString(s).Y ;
                s = String.Format("FPS: {0}", game.fps);
                // Draw the string
                spriteBatch.DrawString(font, s, new Vector2(fpsPosition.X + 1, fpsPosition.Y + 1 + glyphHeight*2), Color.Black);
                spriteBatch.DrawString(font, s, new Vector2(fpsPosition.X, fpsPosition.Y + glyphHeight*2), fontColor);
            }

            base.Draw(gameTime);
        }
        protected void drawPlayerScore(Vector2 position, float money)
        {
            // The cast cuts off the fraction toward zero, so 149.9 money shows as 149.
            spriteBatch.DrawInt32(font, (int)money, new Vector2(position.X, position.Y), Color.White, true, true);
        }
        protected void drawPowerUps(int playerIndex)
        {
            PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            // Player one and a zero start position are the fallback for an index outside 0 to 3.
            Player tempPlayer = playerManager.GetPlayer(PlayerIndex.One);
            Vector2 startPosition = Vector2.Zero;
            if (playerIndex == 0)
            {
                tempPlayer = playerManager.GetPlayer(PlayerIndex.One);
                startPosition = new Vector2(200, 150);
            }
            else if (playerIndex == 1)
            {
                tempPlayer = playerManager.GetPlayer(PlayerIndex.Two);
                startPosition = new Vector2(1080, 150);
            }
            else if (playerIndex == 2)
            {
                tempPlayer = playerManager.GetPlayer(PlayerIndex.Three);
                startPosition = new Vector2(200, 570);
            }
            else if (playerIndex == 3)
            {
                tempPlayer = playerManager.GetPlayer(PlayerIndex.Four);
                startPosition = new Vector2(1080, 570);
            }

            // Each active power-up adds one slot. A flare slot counts only when nightfall is on
            // and the player has at least one flare left.
            int totalPowerUps = 0;
            if (tempPlayer.isSpreaderPower)
            {
                totalPowerUps++;
            }
            if (tempPlayer.isLaserPower)
            {
                totalPowerUps++;
            }
            if (tempPlayer.isRocketPower)
            {
                totalPowerUps++;
            }
            if (tempPlayer.isShieldPower)
            {
                totalPowerUps++;
            }
            if (game.nightfallEnabled && tempPlayer.curFlaresAvailable > 0)
            {
                totalPowerUps++;
            }
            // With no active power-ups, neither the bracket nor any icon is drawn.
            if (totalPowerUps == 0)
            {
                return;
            }
            
            Vector2[] powerPosition = new Vector2[totalPowerUps];
            // The strip is centred on startPosition.X with slots 32 pixels apart. Worked example:
            // 3 power-ups at x 200 give slots at 168, 200 and 232; a single one sits at 200.
            powerPosition[0] = new Vector2(startPosition.X - (totalPowerUps - 1)*16, startPosition.Y + 2);
            for (int curPlace = 1; curPlace < totalPowerUps; curPlace++)
            {
                powerPosition[curPlace] = new Vector2(powerPosition[curPlace - 1].X + 32, startPosition.Y + 2);
            }

            // White with alpha 200 out of 255.
            Color overlayColor = new Color(Color.White, 200);
            // Worked example for 3 power-ups at x 200: the opening piece goes at 138 and the
            // overlays at 168, 200 and 232. Dividers at 184 and 216 sit between them, and the
            // closing piece goes at 262.
            Vector2 hudStart = new Vector2(startPosition.X - (totalPowerUps - 1)*16 - 30, startPosition.Y);
            spriteBatch.Draw(texture, hudStart, openFrame[playerIndex], overlayColor, 0, new Vector2(15, 15), 1, SpriteEffects.None, 0);
            hudStart = new Vector2(hudStart.X + 30, hudStart.Y);
            spriteBatch.Draw(texture, hudStart, overlayFrame[playerIndex], overlayColor, 0, new Vector2(15, 15), 1, SpriteEffects.None, 0);

            // The loop runs totalPowerUps - 1 times, adding one divider and one overlay for each
            // slot after the first.
            for (int hudPieces = 1; hudPieces < totalPowerUps; hudPieces++)
            {
                hudStart = new Vector2(hudStart.X + 16, hudStart.Y);
                spriteBatch.Draw(texture, hudStart, dividerFrame[playerIndex], overlayColor, 0, new Vector2(1, 15), 1, SpriteEffects.None, 0);
                hudStart = new Vector2(hudStart.X + 16, hudStart.Y);
                spriteBatch.Draw(texture, hudStart, overlayFrame[playerIndex], overlayColor, 0, new Vector2(15, 15), 1, SpriteEffects.None, 0);
            }
            hudStart = new Vector2(hudStart.X + 30, hudStart.Y);
            spriteBatch.Draw(texture, hudStart, closeFrame[playerIndex], overlayColor, 0, new Vector2(15, 15), 1, SpriteEffects.None, 0);

            // Icons are placed in the order laser, spreader, rocket, shield, flare. This differs
            // from the counting order, but the conditions are the same, so curPower ends at
            // totalPowerUps and stays inside powerPosition.
            int curPower = 0;
            if (tempPlayer.isLaserPower)
            {
                spriteBatch.Draw(texture, powerPosition[curPower], laserFrame, overlayColor, 0, new Vector2(20, 20), 0.75f, SpriteEffects.None, 0);
                curPower++;
            }
            if (tempPlayer.isSpreaderPower)
            {
                spriteBatch.Draw(texture, powerPosition[curPower], spreaderFrame, overlayColor, 0, new Vector2(20, 20), 0.75f, SpriteEffects.None, 0);
                curPower++;
            }
            if (tempPlayer.isRocketPower)
            {
                spriteBatch.Draw(texture, powerPosition[curPower], rocketFrame, overlayColor, 0, new Vector2(20, 20), 0.75f, SpriteEffects.None, 0);
                curPower++;
            }
            if (tempPlayer.isShieldPower)
            {
                spriteBatch.Draw(texture, powerPosition[curPower], shieldFrame, overlayColor, 0, new Vector2(20, 20), 0.75f, SpriteEffects.None, 0);
                curPower++;
            }
            if (game.nightfallEnabled && tempPlayer.curFlaresAvailable > 0)
            {
                spriteBatch.Draw(texture, powerPosition[curPower], flareFrame, overlayColor, 0, new Vector2(20, 20), 0.75f, SpriteEffects.None, 0);
                // The flare count, for example "x3", is drawn at half scale, 5 pixels right of and
                // 8 pixels below the icon's centre.
                drawText(new Vector2(powerPosition[curPower].X + 5, powerPosition[curPower].Y + 8), "x" + tempPlayer.curFlaresAvailable, 0.5f);

                curPower++;
            }
        }
        protected void drawText(Vector2 position, string TextToDraw, float Scale)
        {
            // With the origin at half the measured size, the text is centred on position at any
            // Scale, because the origin is in unscaled text space.
            float halfWidth = font.MeasureString(TextToDraw).X / 2;
            float halfHeight = font.MeasureString(TextToDraw).Y / 2;
            Vector2 FontOrigin = new Vector2(halfWidth, halfHeight);

            // A black copy 1 pixel right and down is drawn first, so the white text lands on top
            // of it as a shadow.
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X + 1, position.Y + 1), Color.Black, 0, FontOrigin, Scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, TextToDraw, new Vector2(position.X, position.Y), Color.White, 0, FontOrigin, Scale, SpriteEffects.None, 0);
        }
        #endregion DrawObjects
    }
}
