/*
 * Blood splatter effect built on ParticleSystem: one 125x125 source frame, dark red, drawn at
 * depth 0.88 with non-premultiplied blending. Each burst makes 3 to 6 particles that live 0.5 to
 * 1.5 seconds, scale from 0.4 to 0.8 and spin at up to pi/4 either way. With zero speed and zero
 * acceleration they stay where they are spawned.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo
{
    public class BloodParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion Declarations
        #region Constructors
        public BloodParticleSystem(Game game, int howManyEffects, ref Texture2D texture)
            : base(game, howManyEffects, ref texture)
        {
            this.Frames = new List<Rectangle>();
            Rectangle frame = new Rectangle();
            frame.Width = 125;
            frame.Height = 125;
            frame.X = 0;
            frame.Y = 1128;
            this.Frames.Add(frame);
            activeFrame = 0;
            currentFrame = this.Frames[activeFrame];

        }
        #endregion Constructors
        #region Protected Methods
        protected override void InitializeConstants()
        {
            color = new Color(.6f, 0, 0);
            spriteDepth = .88f;//higher number, more infront of

            minInitialSpeed = 0; 
            maxInitialSpeed = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = .5f;
            maxLifetime = 1.5f;

            minScale = .4f;
            maxScale = .4f *2 ;

            minNumParticles = 3;
            maxNumParticles = 6;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.NonPremultiplied;
            DrawOrder = 100; // higher numbers are in front of lower numbers
        }

        /// <summary>
        /// Picks an angle from 80 to 100 degrees and negates the sine, so the vector points up the
        /// screen; 90 degrees gives (0, -1). Blood's speed and acceleration are both zero.
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            float angle = Helper.RandomBetween(MathHelper.ToRadians(80), MathHelper.ToRadians(100));
            Vector2 direction = Vector2.Zero;
            direction.X = (float)Math.Cos(angle);
            direction.Y = -(float)Math.Sin(angle);
            return direction;

        }

        /// <summary>
        /// Adds nothing to the base setup.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
        }
        #endregion Protected Methods
    }
}
