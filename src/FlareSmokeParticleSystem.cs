/*
 * Smoke puffs built on ParticleSystem, using the same 125x125 frame as blood but grey, at depth
 * 0.86 and one particle per burst. Particles start at speed 5 to 10 heading roughly up the screen,
 * with acceleration set between -10 and -50. They live 0.75 to 1.5 seconds, scale from 0.2 to 0.4,
 * rotate at up to pi/4 either way and use non-premultiplied blending.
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
    public class FlareSmokeParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion Declarations
        #region Constructors
        public FlareSmokeParticleSystem(Game game, int howManyEffects, ref Texture2D texture)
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
            // 0.86 sits just below the blood effect's 0.88, so by the rule beside it blood lies
            // over smoke.
            spriteDepth = .86f;//higher number, more infront of
            color = new Color(150, 150, 150);

            minInitialSpeed = 5;
            maxInitialSpeed = 10;

            minAcceleration = -10;
            maxAcceleration = -50;

            minLifetime = 0.75f;
            maxLifetime = 1.5f;

            minScale = .2f;
            maxScale = .4f;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.NonPremultiplied;
            DrawOrder = 100; // higher numbers are in front of lower numbers
        }

        /// <summary>
        /// Angles of 80 to 100 degrees with a negated sine point up the screen within 10 degrees of
        /// vertical; 100 degrees gives about (-0.17, -0.98).
        /// </summary>
        protected override Vector2 PickRandomDirection()
        {
            float angle = Helper.RandomBetween(MathHelper.ToRadians(80), MathHelper.ToRadians(100));
            Vector2 direction = Vector2.Zero;
            direction.X = (float)Math.Cos(angle);
            direction.Y = -(float)Math.Sin(angle);
            return direction;

        }
        #endregion Protected Methods
    }
}
