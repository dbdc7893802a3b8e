using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
    /// <summary>
    /// Blood sprayed away from a hit: CollisionManager gives the direction the shot or blast was
    /// going through AddParticles(Vector2, float angle), and the drops fly that way and slow down.
    /// It uses the same frame and tint as BloodParticleSystem, in smaller drops.
    /// </summary>
    public class BloodSplatterParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion Declarations
        #region Constructors
        public BloodSplatterParticleSystem(Game game, int howManyEffects, ref Texture2D texture)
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
            // Dark red tint at 60 percent red intensity, as the blood splats.
            color = new Color(.6f, 0, 0);
            // Just behind the blood splats at .88.
            spriteDepth = .87f;//higher number, more infront of

            minInitialSpeed = 50;
            maxInitialSpeed = 150;

            // Both values are negative, so the drops slow down; the bounds are given high first.
            minAcceleration = -50;
            maxAcceleration = -150;

            minLifetime = .25f;
            maxLifetime = .75f;

            minScale = .1f;
            maxScale = .3f;

            minNumParticles = 3;
            maxNumParticles = 6;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.NonPremultiplied;
            DrawOrder = 100; // higher numbers are in front of lower numbers
        }
        #endregion Protected Methods
    }
}
