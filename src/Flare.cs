/*
 * A flare sprite that holds one light in the LightEngine service. ReInit creates the light and
 * sets a life of 2700 Update calls, Update flickers and fades the light, and destroyObject
 * releases it. The light dims from 250 to 0 between life 325 and 300. At exactly 300 the owning
 * player is told a new flare is available, and smoke stops below 300. The sprite fades through
 * alpha over its last 254 calls and is destroyed when life reaches zero. A lightIndex of -1 means
 * no light is held.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using SolnoVo.Core;
#endregion

namespace SolnoVo
{
    public class Flare : Sprite
    {
        protected Random random;
        private int index;
        public int life;
        private int maxBrightness = 250;
        private int flickerCounter = 0;
        private int flickerBrightness = 250;
        private int flickerDisplayCount = 0;
        private int lightIndex = -1;
        protected int smokeCooldown = 0;
        protected Game1 game;
        private PlayerIndex playerIndex;

        public bool exists;



        public Flare(Game curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;

            // A single 3x24 frame at (0, 100); activeFrame stays 0.
            Frames = new List<Rectangle>();

            Rectangle tempRect;
            tempRect = new Rectangle();

            tempRect.Width = 3;
            tempRect.Height = 24;

            tempRect.X = 0 * tempRect.Width;
            tempRect.Y = 100;

            Frames.Add(tempRect);

            activeFrame = 0;
        }

        public void ReInit(Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerIndex)
        {
            spriteRotation = inputRotation;
            position = startPosition;
            exists = true;
            // 900 * 3 gives 2700 Update calls of life.
            life = 900 * 3;
            maxBrightness = 250;

            LightEngine tempLightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
            // The returned handle is kept so Update can move the light and destroyObject can
            // release it.
            lightIndex = tempLightEngine.addNewLight(Color.Red, 150, position);

            playerIndex = inputPlayerIndex;
            spriteColor = Color.White;

            currentFrame = frames[activeFrame];
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public void destroyObject()
        {
            // A second call does nothing, so the light is never released twice.
            if (exists == false)
            {
                return; //early exit
            }

            if (lightIndex != -1)
            {
                LightEngine tempLightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                tempLightEngine.destroyLight(lightIndex);

                lightIndex = -1;
            }

            exists = false;
        }

        public override void Update(GameTime gameTime)
        {
            // Life stops at 0, and destroyObject runs on the call where it reaches 0.
            // flickerDisplayCount still counts down before the exists check.
            if (life > 0)
            {
                life--;
            }

            if (life == 0)
            {
                destroyObject();
            }

            if(flickerDisplayCount > 0)
            {
                flickerDisplayCount--;
            }
            if (exists == false)
            {
                return; //early exit
            }

            // Linear fade over 24 steps. For example, life 324 gives 240, life 310 gives 100, and
            // life 301 gives 10. Exactly 300 keeps the last value, and anything below 300 gives 0.
            if (life < 325 && life > 300)
            {
                maxBrightness = (life - 300) * 10;
            }

            if (life < 300)
            {
                maxBrightness = 0;
            }

            // Reached only while the flare exists, and only on the single call where life equals
            // 300.
            if(life == 300)
            {
                PlayerManager tempPlayerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
                tempPlayerManager.GetPlayer(playerIndex).newFlareAvailable();
            }

            int currentBrightness = maxBrightness;
            if(flickerDisplayCount > 0)
            {
                currentBrightness = flickerBrightness;
            }

            // A new flicker picks a brightness between 75% and 100% of maxBrightness; for 250 that
            // is between 187 and 250. It shows for 3 calls, then waits 15 to 120 calls before the
            // next flicker. Because flickerCounter starts at 0, the first Update flickers at once.
            if(flickerCounter == 0)
            {
                flickerBrightness = (int)(Helper.RandomBetween((int)(maxBrightness * 0.75f), maxBrightness));
                currentBrightness = flickerBrightness;

                //set timer until new flicker
                flickerCounter = (int)Helper.RandomBetween(15, 120);
                flickerDisplayCount = 3;
            }
            else
            {
                flickerCounter--;
            }

            LightEngine tempLightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
            if (lightIndex != -1)
            {
                // The light follows the flare's position every call with the brightness chosen
                // above, as long as a light is held.
                tempLightEngine.updateLight(lightIndex, new Color(255, 75, 75), currentBrightness, position);
            }

            if(life < 255)
            {
                // Below 255, alpha equals life; for example, life 100 gives alpha 100. Life is at
                // least 1 here because the 0 case has already returned, so the byte cast keeps the
                // value.
                this.spriteColor = new Color(this.spriteColor, (byte)life);
            }
            addSmoke();

            base.Update(gameTime);
        }

        /// <summary>
        /// The cooldown is checked before life, so it keeps counting down even after emission
        /// stops. A cooldown of 4 gives one smoke burst every 5 calls while life is 300 or more.
        /// </summary>
        private void addSmoke()
        {
            if (smokeCooldown > 0)
            {
                smokeCooldown = smokeCooldown - 1;
                return;
            }

            if(life < 300)
            {
                return; //just emit until run out
            }

            FlareSmokeParticleSystem tempFlareSmoke = (FlareSmokeParticleSystem)Game.Services.GetService(typeof(FlareSmokeParticleSystem));

            // Smoke leaves from the lead point, half a frame height above the position, rotated
            // about the position by the sprite's rotation.
            Vector2 pointLeadPosition = Helper.RotatePoints(getCenterPoint(), this.spriteRotation, getLeadPoint());

            // The smoke points opposite the flare's rotation. Adding π is pulled back by 2π when
            // it exceeds 2π; for example, a rotation of 4.0 gives about 7.14, which becomes about
            // 0.86.
            float newDirection = (float)(this.spriteRotation + Math.PI);
            if (newDirection > Math.PI * 2.0)
            {
                newDirection -= (float)(Math.PI * 2.0);
            }

            tempFlareSmoke.AddParticles(pointLeadPosition, newDirection);

            smokeCooldown = 4;
        }

        private Vector2 getLeadPoint()
        {
            Vector2 point = new Vector2(position.X, position.Y - currentFrame.Height / 2);
            return point;
            
        }

        private Vector2 getCenterPoint()
        {
            Vector2 point = new Vector2(position.X, position.Y);
            return point;

        }
    }
}
