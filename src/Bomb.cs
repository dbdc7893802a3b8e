/*
 * Runs a reusable bomb blast owned by a player. ReInit arms it with a 90-frame life, the owner's
 * tint, a distortion effect and a light taken from the game's LightEngine service. Update then
 * does four things each frame: it moves the light to the bomb, ticks the disable counter and the
 * life, and destroys the bomb once it leaves the screen. destroyObject releases the light and
 * clears exists. Collision uses a circle of 40 times the sprite scale around the position, and the
 * visible disc is drawn only from DrawHUD, in a color that cycles as life runs down.
 */
using System;
using System.Collections.Generic;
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
    public class Bomb : Sprite
    {
        protected Random random;

        protected Vector2 velocity;
        public bool exists;
        private int index;
        public int life;
        public bool isDisabled;
        public int disableCount;
        public PlayerIndex playerOwner;

        protected Game1 game;
        public Vector2 lastCollisionLocation = Vector2.Zero;
        /// <summary>
        /// Handle returned by LightEngine.addNewLight; -1 means no light is held, and both Update
        /// and destroyObject check for it before touching the engine.
        /// </summary>
        private int lightIndex = -1;

        /// <summary>
        /// Defines a single 80 by 80 frame cut from (300, 900) of the shared texture, which ReInit
        /// later selects as the current frame.
        /// </summary>
        public Bomb(Game curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;
            Frames = new List<Rectangle>();

            Rectangle firstRectangle = new Rectangle();
            firstRectangle.X = 300;
            firstRectangle.Y = 900;
            firstRectangle.Width = 80;
            firstRectangle.Height = 80;
            Frames.Add(firstRectangle);
        }

        /// <summary>
        /// Resets every per-shot field, so an object whose exists flag was cleared can be armed
        /// again with no leftover disable state. The new light handle overwrites lightIndex, so the
        /// previous light is expected to have been released through destroyObject first.
        /// </summary>
        public void ReInit(Vector2 inputVelocity, Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerOwner)
        {
            spriteRotation = inputRotation;
            position = startPosition;
            velocity = inputVelocity;
            exists = true;
            life = 90;
            playerOwner = inputPlayerOwner;
            isDisabled = false;
            disableCount = 0;
            // playerColor reads playerOwner, so this has to come after the owner is assigned; the
            // owner's color is used at alpha 200.
            spriteColor = new Color(playerColor(), 200);
            // Scale 7 on the 80-pixel frame gives a 560-pixel disc, whose 280-pixel radius matches
            // the 40 times spriteScale used by CheckCollision.
            spriteScale = 7;
            activeFrame = 0;
            currentFrame = frames[activeFrame];
            SetBounds();
            SpawnDistortion();

            LightEngine lightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
            lightIndex = lightEngine.addNewLight(Color.Gray, 350, position);
        }

        private void SpawnDistortion()
        {
            DistortManager distortManager = (DistortManager)Game.Services.GetService(typeof(DistortManager));
            distortManager.addShader(position, .175f, 0);
        }

        public void destroyObject()
        {
            if (lightIndex != -1)
            {
                LightEngine lightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                lightEngine.destroyLight(lightIndex);
                lightIndex = -1;
            }

            exists = false;
        }

        protected Color playerColor()
        {
            if (playerOwner == PlayerIndex.One)
                return Color.Red;
            if (playerOwner == PlayerIndex.Two)
                return Color.Blue;
            if (playerOwner == PlayerIndex.Three)
                return new Color(0, 255, 0);
            if (playerOwner == PlayerIndex.Four)
                return Color.Yellow;

            return Color.Purple;
        }

        public override void Update(GameTime gameTime)
        {
            if(lightIndex != -1)
            {
                LightEngine lightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                lightEngine.updateLight(lightIndex, Color.Gray, 350, position);
            }

            // disableCount is decremented before isDisabled is set, so a count of 5 keeps the bomb
            // disabled for the next four updates and a count of 1 leaves it enabled at once.
            if (disableCount > 0)
            {
                disableCount--;
            }
            if (disableCount > 0)
            {
                isDisabled = true;
            }
            else isDisabled = false;

            // counts down the life of the bomb balls
            life--;
            // Going off screen destroys the bomb, but the rest of this Update, including
            // base.Update, still runs in the same call.
            keepInBounds();
            base.Update(gameTime);
        }

        /// <summary>
        /// Treats the bomb as a circle of radius 40 times spriteScale (280 at the scale ReInit
        /// sets) and reports a hit when any of the rectangle's four corners lies strictly inside
        /// it; only those four corners are sampled.
        /// </summary>
        public override bool CheckCollision(Rectangle rect)
        {
            float distance = 40 * spriteScale;
            Vector2 point1 = new Vector2(rect.X, rect.Y);
            Vector2 point2 = new Vector2(rect.X + rect.Width, rect.Y);
            Vector2 point3 = new Vector2(rect.X, rect.Y + rect.Height);
            Vector2 point4 = new Vector2(rect.X + rect.Width, rect.Y + rect.Height);

            if (Vector2.Distance(point1, position) < distance)
                return true;

            if (Vector2.Distance(point2, position) < distance)
                return true;

            if (Vector2.Distance(point3, position) < distance)
                return true;

            if (Vector2.Distance(point4, position) < distance)
                return true;

            return false;
        }

        // checks if the bomb goes off the screen
        private void keepInBounds()
        {
            // A position exactly on 0, game.Width or game.Height still counts as on screen; only
            // going strictly past an edge destroys the bomb.
            if (position.X < 0 || position.Y < 0)
            {
                destroyObject();
                return;
            }

            if (position.X > game.Width || position.Y > game.Height)
            {
                destroyObject();
                return;
            }
        }

        public int Index { get { return index; } set { index = value; } }

        public Vector2 getLeadPoint()
        {
            return position;
        }

        /// <summary>
        /// Draws nothing; the bomb is rendered only through DrawHUD.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            return;
        }

        public void DrawHUD(GameTime gameTime)
        {
            if (!exists)
                return;
            if (life <= 0)
                return;

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            int alpha = 50;
            // Alpha drops from 50 toward 0 over the last ten frames, e.g. life 5 gives 25.
            if (life < 10)
            { alpha = life * 5; }
            Color currentColor = new Color(Color.Black, (byte)alpha);

            // The tint cycles with life. With multiplyer 25, 255/25 is 10.2 and 510/25 is 20.4, so
            // red and blue swap roles every 10.2 frames, moving by 25 per frame. For example, life
            // 80 gives 80 mod 20.4 of about 18.8, which takes the first branch, and 80 mod 10.2 is
            // about 8.6, so B is about 40 and R about 215.
            float multiplyer = 25;
            if (life % (510 / multiplyer) >= 255 / multiplyer)
            {
                currentColor.B = (byte)(255 - multiplyer * (life % (255 / multiplyer)));
                currentColor.R = (byte)(multiplyer * (life % (255 / multiplyer)));
            }
            else
            {
                currentColor.R = (byte)(255 - multiplyer * (life % (255 / multiplyer)));
                currentColor.B = (byte)(multiplyer * (life % (255 / multiplyer)));
            }

            // Green runs on a 40.8-frame period and moves by only 1 per frame, so G sits near 235
            // to 255 for one half of the period and near 0 to 20 for the other.
            if (life % (1020 / multiplyer) >= 510 / multiplyer)
            {
                currentColor.G = (byte)(life % (510 / multiplyer));
            }
            else
            {
                currentColor.G = (byte)(255 - (life % (510 / multiplyer)));
            }

            // Origin (40, 40) is the center of the 80-pixel frame, so position marks the center of
            // the disc that CheckCollision measures from.
            spriteBatch.Draw(texture, position, currentFrame, currentColor, 0, new Vector2(40,40), spriteScale, SpriteEffects.None, 0f);
        }
    }
}
