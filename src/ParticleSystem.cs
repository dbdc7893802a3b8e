using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
    /// <summary>
    /// Base of the particle effects. Initialize makes every particle up front, enough for
    /// howManyEffects bursts of maxNumParticles each; a burst takes only the particles that are
    /// free, so when the pool is used up new bursts are cut short. Lifetimes are in seconds, speeds
    /// and accelerations in pixels per second. Every particle is drawn with the one source
    /// rectangle currentFrame, tinted by color, into the SpriteBatch that Game1 has open, so Draw
    /// never calls Begin or End; spriteBlendMode only records the blend the effect was made for.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        #region Declarations
        protected Texture2D texture;
        protected SpriteBatch spriteBatch;
        private int howManyEffects;
        private Particle[] particles;
        private Queue<Particle> freeParticles;

        protected List<Rectangle> Frames;
        protected int activeFrame;
        protected Rectangle currentFrame;
        protected Color color = Color.White;
        protected float spriteDepth;

        protected int minNumParticles;
        protected int maxNumParticles;
        protected float minInitialSpeed;
        protected float maxInitialSpeed;
        protected float minAcceleration;
        protected float maxAcceleration;
        protected float minLifetime;
        protected float maxLifetime;
        protected float minScale;
        protected float maxScale;
        protected float minRotationSpeed;
        protected float maxRotationSpeed;
        protected BlendState spriteBlendMode;
        #endregion Declarations

        #region Constructors
        /// <summary>
        /// Draws into the SpriteBatch registered as a game service.
        /// </summary>
        protected ParticleSystem(Game game, int howManyEffects, ref Texture2D texture)
            : base(game)
        {
            this.howManyEffects = howManyEffects;
            this.texture = texture;
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        }

        protected ParticleSystem(Game game, int howManyEffects, ref Texture2D texture, ref SpriteBatch spriteBatch)
            : base(game)
        {
            this.howManyEffects = howManyEffects;
            this.texture = texture;
            this.spriteBatch = spriteBatch;
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Sets the subclass's constants, then makes the pool with every particle free.
        /// </summary>
        public override void Initialize()
        {
            InitializeConstants();

            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }
            base.Initialize();
        }

        /// <summary>
        /// One burst of minNumParticles to maxNumParticles (both included) at where, each going in
        /// a direction from PickRandomDirection.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = Helper.Random.Next(minNumParticles, maxNumParticles + 1);
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        /// <summary>
        /// One burst whose particles all go the given way. direction is in the game's radians,
        /// clockwise from straight up, as Helper.RotateToFaceVelocity and spriteRotation give it.
        /// </summary>
        public void AddParticles(Vector2 where, float direction)
        {
            Vector2 directionVector = Helper.RotationToVector2(direction);
            int numParticles = Helper.Random.Next(minNumParticles, maxNumParticles + 1);
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where, directionVector);
            }
        }

        /// <summary>
        /// One burst like AddParticles(where), with every particle's size multiplied by scale.
        /// </summary>
        public void AddParticlesResized(Vector2 where, float scale)
        {
            int numParticles = Helper.Random.Next(minNumParticles, maxNumParticles + 1);
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
                p.scale *= scale;
            }
        }

        /// <summary>
        /// Kills every particle and frees the whole pool.
        /// </summary>
        public void Reset()
        {
            freeParticles.Clear();
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].timeSinceStart = particles[i].lifetime;
                freeParticles.Enqueue(particles[i]);
            }
        }

        /// <summary>
        /// Moves the live particles on by the elapsed seconds and frees the ones that died.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < particles.Length; i++)
            {
                Particle p = particles[i];
                if (p.Active)
                {
                    p.Update(dt);
                    if (!p.Active)
                    {
                        freeParticles.Enqueue(p);
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the live particles. Each fades in and out over its life (alpha 4t(1 - t) of the
        /// colour's own alpha, t the part of the life gone) and grows from 75 to 100 percent of its
        /// size.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Vector2 origin = new Vector2(currentFrame.Width / 2, currentFrame.Height / 2);

            for (int i = 0; i < particles.Length; i++)
            {
                Particle p = particles[i];
                if (!p.Active)
                {
                    continue;
                }

                float normalizedLifetime = p.timeSinceStart / p.lifetime;
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                Color particleColor = color;
                particleColor.A = (byte)(color.A * alpha);
                float scale = p.scale * (.75f + .25f * normalizedLifetime);

                spriteBatch.Draw(texture, p.position, currentFrame, particleColor, p.rotation, origin, scale, SpriteEffects.None, spriteDepth);
            }
            base.Draw(gameTime);
        }
        #endregion Public Methods

        #region Protected Methods
        /// <summary>
        /// Sets the colour, depth, the min/max ranges, the blend and DrawOrder.
        /// </summary>
        protected abstract void InitializeConstants();

        /// <summary>
        /// Any direction at all.
        /// </summary>
        protected virtual Vector2 PickRandomDirection()
        {
            float angle = Helper.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            InitializeParticle(p, where, PickRandomDirection());
        }
        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// Picks speed, acceleration, lifetime, size and spin from their ranges. The acceleration
        /// lies along the direction, so a negative one slows the particle down.
        /// </summary>
        private void InitializeParticle(Particle p, Vector2 where, Vector2 direction)
        {
            float velocity = Helper.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = Helper.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = Helper.RandomBetween(minLifetime, maxLifetime);
            float scale = Helper.RandomBetween(minScale, maxScale);
            float rotationSpeed = Helper.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction, lifetime, scale, rotationSpeed);
        }
        #endregion Private Methods
    }
}
