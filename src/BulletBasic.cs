/*
 * A pooled projectile sprite. The constructor cuts five source rectangles from one texture, and
 * ReInit revives a bullet with a velocity, position, rotation, owner and charge flag. Update then
 * advances it once per call: it counts down the disable timer, moves the bullet by its velocity,
 * decrements life and clears exists once the position leaves the game area. ReInit must run before
 * the bullet is first updated or drawn, because it sets currentFrame and the bounds. This class
 * clears exists only when the bullet leaves the screen; reaching zero life changes nothing here.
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
    public class BulletBasic : Sprite
    {
        protected Random random;
        protected Vector2 velocity;
        private int index;
        private int lightIndex;
        public int life;
        public bool chargedShot;

        public bool isDisabled;
        public int disableCount;
        public PlayerIndex playerOwner;
        protected Game1 game;
        public bool exists;
        public float damageMultiplier = 1.0f;

        public BulletBasic(Game curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;

            // Frame 0 is the plain shot, 16x25 at y 25. Frames 1 to 4 are 18x24 cells side by side
            // at x 16, 36, 56 and 76, one per player. ReInit picks frames by position in this
            // list, so the order must not change.
            Frames = new List<Rectangle>();
            Rectangle tempRect;
            tempRect = new Rectangle();

            //basic shot
            tempRect.X = 0 * 350;
            tempRect.Y = 25;
            tempRect.Width = 16;
            tempRect.Height = 25;

            Frames.Add(tempRect);

            //player 1
            tempRect.X = 16;
            tempRect.Y = 0;
            tempRect.Width = 18;
            tempRect.Height = 24;

            Frames.Add(tempRect);

            //player 2
            tempRect.X = 36;
            tempRect.Y = 0;
            tempRect.Width = 18;
            tempRect.Height = 24;

            Frames.Add(tempRect);

            //player 3
            tempRect.X = 56;
            tempRect.Y = 0;
            tempRect.Width = 18;
            tempRect.Height = 24;

            Frames.Add(tempRect);

            //player 4
            tempRect.X = 76;
            tempRect.Y = 0;
            tempRect.Width = 18;
            tempRect.Height = 24;

            Frames.Add(tempRect);
        }

        public void ReInit(Vector2 inputVelocity, Vector2 startPosition, float inputRotation, bool inputChargedShot, float multiplier, PlayerIndex inputPlayerOwner)
        {
        	damageMultiplier = multiplier;
            spriteRotation = inputRotation;
            position = startPosition;
            velocity = inputVelocity;
            chargedShot = inputChargedShot;
            exists = true;
            // A bullet lasts 50 Update calls by this counter; life is public and is only
            // decremented here.
            life = 50;

            playerOwner = inputPlayerOwner;
            isDisabled = false;
            disableCount = 0;

            // Charged frames by owner: One uses 1, Two uses 2, Three uses 3, Four uses 4. White
            // leaves the frame's own colours untouched.
            if (chargedShot)
            {
                // Charged shots use the per-player frames 1 to 4 untinted. Any owner value outside
                // One to Four keeps whatever activeFrame was set last.
                spriteColor = Color.White;
                if (playerOwner == PlayerIndex.One)
                {
                    activeFrame = 1;
                }
                if (playerOwner == PlayerIndex.Two)
                {
                    activeFrame = 2;
                }
                if (playerOwner == PlayerIndex.Three)
                {
                    activeFrame = 3;
                }
                if (playerOwner == PlayerIndex.Four)
                {
                    activeFrame = 4;
                }
                spriteScale = 1.0f;
            }
            else
            {
                // Uncharged shots use frame 0 tinted with the owner's colour at alpha 200. For
                // example, PlayerIndex.Two gives Blue at 200.
                spriteColor = new Color(playerColor(), 200);

                spriteScale = 1.0f;
                activeFrame = 0;

            }

            // SetBounds comes last, after the new position and currentFrame are both in place.
            currentFrame = frames[activeFrame];

            SetBounds();
        }


        public void destroyObject()
        {
            this.exists = false;
        }

        /// <summary>
        /// Maps the owner to a tint. PlayerIndex has only four named values, so Purple is returned
        /// only for a value outside them.
        /// </summary>
        protected Color playerColor()
        {
            if (this.playerOwner == PlayerIndex.One)
            {
                return Color.Red;
            }
            
            if (this.playerOwner == PlayerIndex.Two)
            {
                return Color.Blue;
            }

            if (this.playerOwner == PlayerIndex.Three)
            {
                return new Color(0, 255, 0);
            }

            if (this.playerOwner == PlayerIndex.Four)
            {
                return Color.Yellow;
            }

            return Color.Purple;
        }

        public override void Update(GameTime gameTime)
        {

            // The count is decremented before it is tested, so a count of 1 clears isDisabled in
            // the same call. A count of n keeps the bullet disabled for n-1 Update calls; for
            // example, 3 gives two disabled calls and then enabled.
            if (disableCount > 0)
            {
                disableCount--;
            }

            if (disableCount > 0)
            {
                isDisabled = true;
            }
            else
            {
                isDisabled = false;
            }

            // Movement comes before the bounds test, so the step that carries a bullet past an
            // edge marks it gone in that same Update.
            MoveBullet();
            life--;

            keepInBounds();
            base.Update(gameTime);
        }

        
        private void keepInBounds()
        {
            // The edges themselves count as inside: a position exactly at 0 or at game.Width keeps
            // the bullet alive.
            if (position.X < 0 || position.Y < 0 || position.X > game.Width || position.Y > game.Height)
            {
                this.destroyObject();
            }
        }


        protected void MoveBullet()
        {
            position.X += velocity.X;
            position.Y += velocity.Y;
        }


        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// The lead point is simply the current position; no rotation or frame offset is applied.
        /// </summary>
        public Vector2 getLeadPoint()
        {
            return this.position;
        }
    }
}
