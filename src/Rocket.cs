#region Using Statements

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SolnoVo.Core;
#endregion

namespace SolnoVo
{
    /// <summary>
    /// Rocket fired by a player or a rocket tower. With a target it turns straight at that enemy
    /// every update until the enemy is gone; it leaves a smoke trail and counts the distance it
    /// has flown, which CollisionManager uses to blow up tower rockets.
    /// </summary>
    public class Rocket : Sprite
    {
        protected Random random;
        protected Vector2 velocity;
        private int index;
        public int life;
        public bool exists;
        public bool isPlayerOwned;
        public bool isReserved;
        public float distanceTraveled;
        public float damageMult = 1.0f;
        public float rangeMultiplier = 1.0f;
        public PlayerIndex playerOwner;
        protected EnemyOne target;
        protected int smokeCooldown = 0;
        protected Game1 game;

        public Rocket(Game curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;

            // A single 20x50 frame between the bullets and the pick-ups of the sheet.
            Frames = new List<Rectangle>();
            Rectangle tempRect;
            tempRect = new Rectangle();

            tempRect.X = 100;
            tempRect.Y = 0;
            tempRect.Width = 20;
            tempRect.Height = 50;

            Frames.Add(tempRect);

            activeFrame = 0;
            currentFrame = frames[activeFrame];
        }

        public void ReInit(Vector2 inputVelocity, Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerOwner, EnemyOne inputTarget, bool inputIsPlayerOwned, bool inputIsReserved, float inputDamageMult, float inputRangeMultiplier)
        {
            spriteRotation = inputRotation;
            position = startPosition;
            velocity = inputVelocity;
            playerOwner = inputPlayerOwner;
            target = inputTarget;
            isPlayerOwned = inputIsPlayerOwned;
            isReserved = inputIsReserved;
            damageMult = inputDamageMult;
            rangeMultiplier = inputRangeMultiplier;
            distanceTraveled = 0f;
            smokeCooldown = 0;
            exists = true;
            // Counts down one per update from 200, the same reach as a bullet at a quarter of its
            // speed.
            life = 200;

            spriteColor = Color.White;
            spriteScale = 1.0f;
            activeFrame = 0;
            currentFrame = frames[activeFrame];

            SetBounds();
        }

        /// <summary>
        /// Lets go of the target too, so a pooled rocket never holds on to an old enemy.
        /// </summary>
        public void destroyObject()
        {
            this.exists = false;
            target = null;
        }

        public override void Update(GameTime gameTime)
        {
            // A dead or removed target is dropped and the rocket keeps its last heading.
            if (target != null && (!target.exists || target.life <= 0))
            {
                target = null;
            }

            // Turns at the target at the same speed; on the target's exact position there is no
            // direction to take, so the heading is kept.
            if (target != null && target.position != position)
            {
                velocity = velocity.Length() * Helper.NormalizeVector(position, target.position);
                spriteRotation = Helper.RotateToFaceVelocity(velocity);
            }

            MoveRocket();
            life--;

            addSmoke();

            keepInBounds();
            base.Update(gameTime);
        }

        private void addSmoke()
        {
            if (smokeCooldown > 0)
            {
                smokeCooldown--;
                return;
            }

            SmokeTrailParticleSystem smokeTrail = (SmokeTrailParticleSystem)Game.Services.GetService(typeof(SmokeTrailParticleSystem));
            smokeTrail.AddParticles(getTailPoint());

            // A cooldown of 2 gives one puff every third update.
            smokeCooldown = 2;
        }

        private void keepInBounds()
        {
            if (position.X < 0 || position.Y < 0 || position.X > game.Width || position.Y > game.Height)
            {
                this.destroyObject();
            }
        }

        protected void MoveRocket()
        {
            position.X += velocity.X;
            position.Y += velocity.Y;
            distanceTraveled += velocity.Length();
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// The back end of the rocket: half the frame height behind position, turned by the
        /// rotation.
        /// </summary>
        private Vector2 getTailPoint()
        {
            return Helper.RotatePoints(position, spriteRotation, new Vector2(position.X, position.Y + currentFrame.Height / 2));
        }
    }
}
