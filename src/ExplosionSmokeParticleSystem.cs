/*
 * Configures a smoke puff particle system. The constructor sets a single 125×125 source frame at
 * (0, 1128) in the shared texture as the only frame. InitializeConstants sets a grey tint, 3 to 5
 * particles per effect, speeds of 2.5 to 5 with negative acceleration, lifetimes of 1 to 2.5,
 * scales of 0.5 to 1 and rotation speeds within ±π/4.
 */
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
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, int howManyEffects, ref Texture2D texture)
            : base(game, howManyEffects, ref texture)
        {
            // The frame list is replaced, so this rectangle is the only frame; activeFrame 0 and
            // currentFrame must point into it.
            Frames = new List<Rectangle>();

            Rectangle tameExplosionRectangle = new Rectangle();
            tameExplosionRectangle.Width = 125; tameExplosionRectangle.Height = 125; tameExplosionRectangle.X = 0; tameExplosionRectangle.Y = 1128;
            Frames.Add(tameExplosionRectangle);

            activeFrame = 0;
            currentFrame = Frames[activeFrame];
        }

        protected override void InitializeConstants()
        {
            // Depth 0.85 is just above the 0.84 used by the smoke trail system.
            spriteDepth = .85f;
            color = new Color(150, 150, 150);
            minInitialSpeed = 2.5f;
            maxInitialSpeed = 5f;
            minAcceleration = -5f;
            maxAcceleration = -25f;
            minLifetime = 1f;
            maxLifetime = 2.5f;
            minScale = 0.5f;
            maxScale = 1.0f;
            minNumParticles = 3;
            maxNumParticles = 5;
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;
            // NonPremultiplied blending treats the texture's alpha as straight alpha.
            spriteBlendMode = BlendState.NonPremultiplied;
            DrawOrder = 100;
        }
    }
}
