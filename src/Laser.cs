/*
 * A beam sprite with one tall 16x300 frame, tinted in the owner's colour at alpha 200. ReInit sets
 * a life of 10 Update calls. updateLaser moves and retints the beam and recomputes bounds, but
 * leaves life alone. Collision does not use a rectangle overlap. CheckCollision maps the target's
 * centre into the beam's own frame and accepts it if it lies on the near side of the beam's end
 * point within 40 units of the axis, then records the hit location. Update only counts down the
 * disable timer and life.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolnoVo.Core;
#endregion

namespace SolnoVo
{
    public class Laser : Sprite
    {
        protected Random random;
        protected Vector2 velocity;
        private int index;
        private int lightIndex;
        public int life;
	    
	    public float damageMultiplier = 1.0f;
        public Vector2 lastCollisionLocation = Vector2.Zero;
        public int type;

        public bool isDisabled;
        public int disableCount;
        public PlayerIndex playerOwner;
        protected Game1 game;
        public bool exists;
		

        public Laser(Game curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;

            Frames = new List<Rectangle>();
            Rectangle tempRect;
            tempRect = new Rectangle();
            
            // The frame is 16 wide and 300 tall at (1050, 0). CheckCollision takes half its
            // height, 150, as the distance from position to the beam's end point.
            tempRect.X = 3 * 350;
            tempRect.Y = 0;
            tempRect.Width = 16;
            tempRect.Height = 300;
            
            Frames.Add(tempRect);

            currentFrame = frames[activeFrame];
        }

        /// <summary>
        /// ReInit sets currentFrame and bounds only through updateLaser, which sets both.
        /// </summary>
        public void ReInit(Vector2 inputVelocity, Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerOwner, float damageMultiplier, int type)
        {
	        this.damageMultiplier = damageMultiplier;
	        this.type = type;
            spriteRotation = inputRotation;
            position = startPosition;
            velocity = inputVelocity;
            exists = true;
            // Ten Update calls of life; updateLaser does not reset this counter.
            life = 10;

            playerOwner = inputPlayerOwner;
            isDisabled = false;
            disableCount = 0;

            spriteColor = new Color(playerColor(), 200);

            spriteScale = 1.0f;
            activeFrame = 0;

        }

        public void updateLaser(Vector2 inputVelocity, Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerOwner)
        {
            spriteRotation = inputRotation;
            position = startPosition;
            velocity = inputVelocity;
            exists = true;

            playerOwner = inputPlayerOwner;
            isDisabled = false;
            disableCount = 0;

            spriteColor = new Color(playerColor(), 200);

            spriteScale = 1.0f;
            activeFrame = 0;

            currentFrame = frames[activeFrame];

            SetBounds();
        }


        public void destroyObject()
        {
            this.exists = false;
        }

        /// <summary>
        /// Same mapping as BulletBasic: One is red, Two blue, Three pure green, Four yellow, and
        /// Purple for any value outside those four.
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

            // The count is decremented before it is tested, so a count of n keeps the laser
            // disabled for n-1 Update calls.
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

            life--;

            base.Update(gameTime);
        }

        public override bool CheckCollision(Rectangle rect)
        {
        	// The end point starts half the frame height, 150 units, past the position along +Y,
        	// and is then rotated about the position by spriteRotation.
        	Vector2 laserEndPoint = Helper.RotatePoints(this.position, this.spriteRotation, new Vector2(this.position.X, this.position.Y + (this.currentFrame.Height / 2)));
        	Vector2 enemyCenter = new Vector2(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));

			//Basic, but has redundant code. Can't think of a better way
			if(Math.Abs(enemyCenter.X - laserEndPoint.X) < 280 && Math.Abs(enemyCenter.Y - laserEndPoint.Y) < 280)
			{
				// Rotating by the negative angle and subtracting the end point gives the target's
				// offset in the beam's own frame. A hit needs Y below 0 (toward the position side)
				// and X strictly between -40 and 40. For example, at rotation 0 with position
				// (100,100) the end is (100,250); a target centred at (110,200) has offset
				// (10,-50) and counts as a hit.
				Vector2 enemyInBeamFrame = Helper.RotatePoints(laserEndPoint, -1 * this.spriteRotation, enemyCenter);
				enemyInBeamFrame -= laserEndPoint;
				if(enemyInBeamFrame.Y < 0 && enemyInBeamFrame.X > -40 && enemyInBeamFrame.X < 40)
				{
					// Stores the target's centre, not a point on the beam.
					this.lastCollisionLocation = enemyCenter;
						return true;
				}
			} 
			return false;
        }

        
        private void keepInBounds()
        {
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
        /// Like BulletBasic, the lead point is just the position, with no rotation applied.
        /// </summary>
        public Vector2 getLeadPoint()
        {
            return this.position;
        }
    }
}
