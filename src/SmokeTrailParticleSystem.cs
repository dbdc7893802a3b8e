/*
 * Configures a light smoke trail using the same single 125×125 frame at (0, 1128) as explosion
 * smoke. Each effect makes exactly two particles with zero speed and acceleration, lifetimes of
 * 0.05 to 1, scales of 0.2 to 0.3, rotation speeds within ±π/8, and a white tint at depth 0.84.
 * PickRandomDirection is overridden to aim within ten degrees of straight up.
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

namespace SolnoVo
{
    public class SmokeTrailParticleSystem : ParticleSystem
    {
        public SmokeTrailParticleSystem(Game game, int howManyEffects, ref Texture2D texture)
            : base(game, howManyEffects, ref texture)
        {
            Frames = new List<Rectangle>();

            Rectangle tameExplosionRectangle = new Rectangle();
            tameExplosionRectangle.Width = 125; tameExplosionRectangle.Height = 125; tameExplosionRectangle.X = 0; tameExplosionRectangle.Y = 1128;
            Frames.Add(tameExplosionRectangle);

            activeFrame = 0;
            currentFrame = Frames[activeFrame];
        }

        protected override void InitializeConstants()
        {
            spriteDepth = 0.84f;
            color = Color.White;
            minInitialSpeed = 0;
            maxInitialSpeed = 0;
            minAcceleration = 0;
            maxAcceleration = 0;
            minLifetime = 0.05f;
            maxLifetime = 1.0f;
            minScale = 0.2f;
            maxScale = 0.3f;
            minNumParticles = 2;
            maxNumParticles = 2;
            minRotationSpeed = -MathHelper.PiOver4 / 2;
            maxRotationSpeed = MathHelper.PiOver4 / 2;
            spriteBlendMode = BlendState.NonPremultiplied;
            DrawOrder = 100;
        }

        protected override Vector2 PickRandomDirection()
        {
            // Example: 90° gives (cos 90°, -sin 90°) = (0, -1), and 80° gives about (0.17, -0.98).
            // Y is negated because screen Y grows downward, so both point up.
            float angle = Helper.RandomBetween(MathHelper.ToRadians(80), MathHelper.ToRadians(100));
            Vector2 direction = Vector2.Zero;
            direction.X = (float)Math.Cos(angle);
            direction.Y = -(float)Math.Sin(angle);
            return direction;
        }

        /// <summary>
        /// Passes straight through to the base initialization without changes.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
        }
    }
}
