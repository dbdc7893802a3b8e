using System;
using Microsoft.Xna.Framework;

namespace SolnoVo
{
    /// <summary>
    /// One pooled particle of a ParticleSystem. It is live while timeSinceStart is below its
    /// lifetime; both are in seconds, and speeds and accelerations are in pixels per second.
    /// </summary>
    public class Particle
    {
        #region Declarations
        public Vector2 position;
        public Vector2 velocity;
        public Vector2 acceleration;
        public float lifetime;
        public float timeSinceStart;
        public float scale;
        public float rotation;
        public float rotationSpeed;
        #endregion Declarations

        /// <summary>
        /// A new particle has lifetime 0, so it starts out dead.
        /// </summary>
        public bool Active
        {
            get { return timeSinceStart < lifetime; }
        }

        /// <summary>
        /// Starts the particle at a random rotation.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration, float lifetime, float scale, float rotationSpeed)
        {
            this.position = position;
            this.velocity = velocity;
            this.acceleration = acceleration;
            this.lifetime = lifetime;
            this.scale = scale;
            this.rotationSpeed = rotationSpeed;
            this.timeSinceStart = 0.0f;
            this.rotation = Helper.RandomBetween(0, MathHelper.TwoPi);
        }

        /// <summary>
        /// Moves the particle on by dt seconds.
        /// </summary>
        public void Update(float dt)
        {
            velocity += acceleration * dt;
            position += velocity * dt;
            rotation += rotationSpeed * dt;
            timeSinceStart += dt;
        }
    }
}
