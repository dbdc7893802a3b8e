/*
 * A stationary bunker sprite sits at the centre of the screen and tracks its life, a timed shield
 * and directional attack warnings. Update counts the per-frame warning timers down by one, then
 * refreshes the healthbar (registered once with HealthbarManager in the constructor) and the
 * shield timer. damageBunker and setShieldPower change life and the shield from outside, while
 * SetWarning and SetAllClear set the timers that DrawWarning and DrawWarningHUD read to draw
 * pulsing red or blue arrows. CheckCollision tests a rectangle against a circle around the bunker
 * that is larger while shielded, and nothing is drawn in the Survival game type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SolnoVo.Core;

namespace SolnoVo
{
    public class Bunker : Sprite
    {
        protected Random random;

        /// <summary>
        /// Maximum life: damageBunker clamps healing to it, and updateHealthbar divides by it to
        /// get a percentage.
        /// </summary>
        private float startingLife = 1000;
        public float life;
        /// <summary>
        /// Handle returned by HealthbarManager.addHealthbar; it stays -1 until the constructor
        /// registers the bar.
        /// </summary>
        protected int healthbarIndex = -1;
        /// <summary>
        /// Frames left to show the healthbar; damageBunker sets it to 120 and updateHealthbar
        /// counts it down.
        /// </summary>
        protected int healthbarDisplayDuration = 0;

        /// <summary>
        /// Frames left to draw each direction's arrow; SetWarning sets them to its level and Update
        /// lowers each by one per frame down to 0.
        /// </summary>
        protected int leftWarningCooldown = 0;
        protected int rightWarningCooldown = 0;
        protected int upWarningCooldown = 0;
        protected int downWarningCooldown = 0;
        /// <summary>
        /// While above 0 with no directional warning active, all four arrows are drawn blue.
        /// </summary>
        protected int allClearCooldown = 0;

        //the turning bright / dim toggle effect
        protected float warningAlpha = 1f;
        /// <summary>
        /// Direction of the pulse that DrawWarning steps warningAlpha in.
        /// </summary>
        protected bool warningTurningBrighter = false;

        /// <summary>
        /// Source rectangles in the texture for the arrows drawn around the bunker.
        /// </summary>
        private Rectangle leftWarningFrame = new Rectangle(200, 305, 50, 50);
        private Rectangle rightWarningFrame = new Rectangle(310, 305, 50, 50);
        private Rectangle upWarningFrame = new Rectangle(255, 250, 50, 50);
        private Rectangle downWarningFrame = new Rectangle(255, 360, 50, 50);

        /// <summary>
        /// Matching source rectangles that DrawWarningHUD uses instead.
        /// </summary>
        private Rectangle leftLightWarningFrame = new Rectangle(600, 305, 50, 50);
        private Rectangle rightLightWarningFrame = new Rectangle(710, 305, 50, 50);
        private Rectangle upLightWarningFrame = new Rectangle(655, 250, 50, 50);
        private Rectangle downLightWarningFrame = new Rectangle(655, 360, 50, 50);

        //shield / defence power
        public bool isShieldPower = false;
        /// <summary>
        /// Frames of shield left; each setShieldPower call adds 600, and DrawShield derives its
        /// colour from this value.
        /// </summary>
        protected int shieldCooldown = 0;
        /// <summary>
        /// DistortManager handle for the shield shader, set on the first activation.
        /// </summary>
        protected int shieldIndex = -1;
        private Game1 game;
        public Bunker(Game1 curGame, ref Texture2D theTexture): base(curGame, ref theTexture)
        {
            spriteScale = 0.75f;
            spriteDepth = 0.73f;
            game = curGame;
            texture = theTexture;
            Frames = new List<Rectangle>();
            Rectangle f1 = new Rectangle();
            f1.X = 0;
            f1.Y = 250;
            f1.Width = 160;
            f1.Height = 160;
            Frames.Add(f1);


            life = startingLife;
            healthbarDisplayDuration = 0;

            // The bunker is placed at the screen centre and never moved here.
            position.X = game.Width / 2;
            position.Y = game.Height / 2;

            Enabled = true;

            // The healthbar is registered only once, hidden, and its index is reused for the
            // bunker's lifetime, including across Reset.
            HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            healthbarIndex = healthbarManager.addHealthbar(Vector2.Zero, 0, 0.8f);
            healthbarManager.getHealthbar(healthbarIndex).isVisible = false;

            // Uses the single 160x160 frame added above before the bounds are computed.
            currentFrame = frames[activeFrame];
            SetBounds();
        }

        /// <summary>
        /// Restores life, shield and warning timers for a new round and reuses the existing
        /// healthbar instead of adding another.
        /// </summary>
        public void Reset()
        {
            isShieldPower = false;
            shieldCooldown = 0;

            leftWarningCooldown = 0;
            rightWarningCooldown = 0;
            upWarningCooldown = 0;
            downWarningCooldown = 0;
            allClearCooldown = 0;
            healthbarDisplayDuration = 0;
            life = startingLife;
            HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
            currentFrame = frames[activeFrame];
            SetBounds();
        }
        /// <summary>
        /// Timers tick first, so a warning set with level 1 is already 0 by the next Draw after one
        /// Update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (leftWarningCooldown > 0) leftWarningCooldown--;
            if (rightWarningCooldown > 0) rightWarningCooldown--;
            if (upWarningCooldown > 0) upWarningCooldown--;
            if (downWarningCooldown > 0) downWarningCooldown--;
            if (allClearCooldown > 0) allClearCooldown--;

            updateHealthbar();
            updatePower();
            base.Update(gameTime);
        }

        /// <summary>
        /// The shield switches off once the counter reaches 0 or below; this runs once per Update.
        /// </summary>
        protected void updatePower()
        {
            if (isShieldPower)
            {
                shieldCooldown--;
                if (shieldCooldown <= 0)
                {
                    isShieldPower = false;
                }
            }
        }

        /// <summary>
        /// The first activation creates a shader at the bunker's position; while already active,
        /// the existing shader gets the extended total. For example, with 200 frames left it is
        /// updated with 800, and the counter then becomes 800.
        /// </summary>
        public void setShieldPower()
        {
            DistortManager distortManager = (DistortManager)Game.Services.GetService(typeof(DistortManager));
            if (!isShieldPower) shieldIndex = distortManager.addShader(position, 0.062f, 1);
            else { distortManager.updateShader(shieldIndex, Vector2.Zero, shieldCooldown + 600); }
            isShieldPower = true;
            shieldCooldown+= 600;
        }

        

        /// <summary>
        /// With life at 0 or below this returns early, so the bar is neither hidden nor updated
        /// again.
        /// </summary>
        private void updateHealthbar()
        {
            if (life <= 0) return;

            HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            if (healthbarDisplayDuration == 0)
            {
                healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
                return;
            }
            healthbarDisplayDuration--;
            Vector2 healthPosition = new Vector2(position.X, position.Y - 50);
            // For example, life 750 gives 75 percent, passed as an int and drawn 50 pixels above
            // the centre.
            float lifePercentage = (life / startingLife) * 100;
            healthbarManager.updateHealthbar(healthbarIndex, healthPosition, (int)lifePercentage,1.25f);
            healthbarManager.getHealthbar(healthbarIndex).isVisible = true;

        }

        /// <summary>
        /// The shield blocks only positive damage, and negative damage heals. For example, life 900
        /// with damage -300 gives 1200, clamped to 1000. Every hit or heal that gets through shows
        /// the bar for 120 frames.
        /// </summary>
        public void damageBunker(float damage)
        {
            if (isShieldPower && damage > 0) return;
           
            life -= damage;
            if (life > startingLife) life = startingLife;
            healthbarDisplayDuration = 120;
        }


        /// <summary>
        /// Each axis has a 40-pixel dead zone, and only warnings are raised, never cleared. For
        /// example, a bunker at (400,240) and an attacker at (100,300) give dx 300 (left) and dy
        /// -60 (down). An attacker within 40 pixels on both axes sets nothing, but the all-clear is
        /// still cancelled.
        /// </summary>
        public void SetWarning(int level, Vector2 attackerPosition)
        {
            allClearCooldown = 0;
  
            if (position.X - attackerPosition.X > 40)
            {
                leftWarningCooldown = level;
            }
            if (position.X - attackerPosition.X < -40)
            {
                rightWarningCooldown = level;
            }

            if (position.Y - attackerPosition.Y > 40)
            {
                upWarningCooldown = level;
            }
            if (position.Y - attackerPosition.Y < -40)
            {
                downWarningCooldown = level;
            }

        }
        /// <summary>
        /// Directional warnings are left as they are, so the blue all-clear only shows once they
        /// have run out.
        /// </summary>
        public void SetAllClear(int level)
        {
            allClearCooldown = level;
        }

        /// <summary>
        /// A square of 80 * 0.75 = 60 pixels centred on the bunker. For example, a position of
        /// (400,240) gives (370,210,60,60).
        /// </summary>
        public override Rectangle GetBounds()
        {
            float wh = 80;
            Rectangle b = new Rectangle(
                (int)(position.X - wh * spriteScale / 2),
                (int)(position.Y - wh * spriteScale / 2),
                (int)(wh * spriteScale),
                (int)(wh * spriteScale));

            return b;
        }

        /// <summary>
        /// Only the rectangle's four corners and four edge midpoints are tested against a radius of
        /// 37.5, or 60 while shielded. A rectangle large enough to cover the circle with none of
        /// those points inside returns false.
        /// </summary>
        public override bool CheckCollision(Rectangle rect)
        {
            float radius = 50 * spriteScale;
            if (isShieldPower) radius = 80 * spriteScale;


            //8 points used: corners then edge centers 
            Vector2 p0 = new Vector2(rect.X, rect.Y);
            Vector2 p1 = new Vector2(rect.X + rect.Width / 2, rect.Y);
            Vector2 p2 = new Vector2(rect.X + rect.Width, rect.Y);

            Vector2 p3 = new Vector2(rect.X + rect.Width, rect.Y + rect.Height / 2);

            Vector2 p4 = new Vector2(rect.X, rect.Y + rect.Height);
            Vector2 p5 = new Vector2(rect.X, rect.Y + rect.Height / 2);

            Vector2 p6 = new Vector2(rect.X + rect.Width, rect.Y + rect.Height);
            Vector2 p7 = new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height);

            //test each point to see if it is within bounds of radius covering ship
            if (Vector2.Distance(p0, position) < radius) return true;
            if (Vector2.Distance(p2, position) < radius) return true;
            if (Vector2.Distance(p4, position) < radius) return true;
            if (Vector2.Distance(p6, position) < radius) return true;

            if (Vector2.Distance(p1, position) < radius) return true;
            if (Vector2.Distance(p3, position) < radius) return true;
            if (Vector2.Distance(p5, position) < radius) return true;
            if (Vector2.Distance(p7, position) < radius) return true;

            return false;
        }
        

        /// <summary>
        /// The HUD arrows use the light frames and the alpha last set by DrawWarning.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            // Survival draws neither the bunker nor its warnings.
            if (game.gameType == (int)GameType.Survival) return;

            DrawWarningHUD(gameTime);

        }
        /// <summary>
        /// The shadow is drawn first, then the sprite, then the arrows on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        { 
            if (game.gameType == (int)GameType.Survival) return;

            DrawShadow();
            base.Draw(gameTime);
           
            DrawWarning();

        }
        /// <summary>
        /// The alpha only steps while some timer is active, by 0.01 per call between 0.5 and 1, so
        /// a full bright-dim cycle takes about 100 calls.
        /// </summary>
        private void DrawWarning()
        {
            //beeper - alternate back and forth.
            if (leftWarningCooldown == 0 && rightWarningCooldown == 0 && upWarningCooldown == 0 && downWarningCooldown == 0 && allClearCooldown == 0) return;
            
            if (warningTurningBrighter) warningAlpha += 0.01f;
            if (!warningTurningBrighter) warningAlpha -= 0.01f;

            if (warningAlpha < 0.5f)
            {
                warningAlpha = 0.5f;
                warningTurningBrighter = true;
            }

            if (warningAlpha > 1f)
            {
                warningAlpha = 1f;
                warningTurningBrighter = false;
            }

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Color warningColor = Color.White;
            // Blue only for an all-clear on its own; any directional warning makes every drawn
            // arrow red.
            if (leftWarningCooldown == 0 && rightWarningCooldown == 0 && upWarningCooldown == 0 && downWarningCooldown == 0 && allClearCooldown > 0)
            {
                warningColor = Color.Blue;
            }
            else 
            {
                warningColor = Color.Red;
            }
            


            // The origin sets where each arrow sits: (80,25) puts the 50-pixel frame left of the
            // centre and (-30,25) puts it to the right, both scaled by spriteScale and turned by
            // spriteRotation.
            if (leftWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, leftWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(80, 25), spriteScale, SpriteEffects.None, 0);
            if (rightWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, rightWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(-30, 25), spriteScale, SpriteEffects.None, 0);
            if (upWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, upWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(25, 80), spriteScale, SpriteEffects.None, 0);
            if (downWarningCooldown >0  || allClearCooldown > 0) spriteBatch.Draw(texture, position, downWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(25, -30), spriteScale, SpriteEffects.None, 0);
        }

        private void DrawWarningHUD(GameTime gameTime)
        {
            // Returns when no directional warning is active, and it never changes warningAlpha
            // itself.
            if (leftWarningCooldown == 0 && rightWarningCooldown == 0 && upWarningCooldown == 0 && downWarningCooldown == 0) return;
            
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Color warningColor = Color.White;
            if (leftWarningCooldown == 0 && rightWarningCooldown == 0 && upWarningCooldown == 0 && downWarningCooldown == 0 && allClearCooldown > 0)
            {
                warningColor = Color.Blue;
            }
            else
            {
                warningColor = Color.Red;
            }

            if (leftWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, leftLightWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(80, 25), spriteScale, SpriteEffects.None, 0);
            if (rightWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, rightLightWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(-30, 25), spriteScale, SpriteEffects.None, 0);
            if (upWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, upLightWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(25, 80), spriteScale, SpriteEffects.None, 0);
            if (downWarningCooldown > 0 || allClearCooldown > 0) spriteBatch.Draw(texture, position, downLightWarningFrame, new Color(warningColor, warningAlpha), spriteRotation, new Vector2(25, -30), spriteScale, SpriteEffects.None, 0);
        }


        //shield
        public void DrawShield(GameTime gameTime)
        {
            // DrawShield is separate from Draw, so its caller decides when the shield is drawn
            // relative to the bunker.
            if (!isShieldPower) return;

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Rectangle shieldFrame = new Rectangle(200, 900, 80, 80);
            // Opacity is capped at 100, so the shield fades out only over its last 100 frames.
            int alpha = shieldCooldown;
            
            if (alpha > 100) alpha = 100;
            Color col = new Color(Color.Black, (byte)alpha);
           

            float speed = 2;
            // Because speed is a float, the modulo uses 127.5 and 255. R and B cross-fade over
            // 127.5-frame halves, while G ramps over 255-frame halves. For example, shieldCooldown
            // 300 gives 300 % 255 = 45, the else branch, R 165 and B 90. Then 300 % 510 = 300 ≥
            // 255 gives G = 45.
            if(shieldCooldown %(510/speed) >= 255/speed) {
                col.B = (byte)(255 - speed * (shieldCooldown %(255/speed)));
                col.R = (byte)(speed * (shieldCooldown % (255 / speed)));
            } else {
                col.R = (byte)(255 - speed * (shieldCooldown % (255 / speed)));
                col.B = (byte)(speed * (shieldCooldown % (255 / speed)));
            }
            if (shieldCooldown % (1020 / speed) >= 510 / speed)
            {
                col.G = (byte)(shieldCooldown % (510 / speed));
            } else {
                col.G = (byte)(255 - (shieldCooldown % (510 / speed)));
            }
                
            // Drawn centred at twice the 80-pixel frame size with no rotation, whatever
            // spriteRotation is.
            spriteBatch.Draw(texture, position, shieldFrame, col, 0, new Vector2(40, 40), 2, SpriteEffects.None, 0);
            
        }


        
    }
}
