/*
 * Ice spray effect built on ParticleSystem: one 128x128 frame, white at alpha 100 with additive
 * blending, and single fast particles at speed 200 to 300 that live 0.1 to 0.5 seconds and scale
 * from 0.25 to 0.875. Its normal Draw is empty, so the effect only appears when the owner calls
 * DrawHUD, which runs the base drawing. Particle direction comes from the base class, since it is
 * not overridden here.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo
{
    public class IcethrowerParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion

        public IcethrowerParticleSystem(Game game, int howManyEffects, ref Texture2D texture, ref SpriteBatch spriteBatch)
            : base(game, howManyEffects, ref texture, ref spriteBatch)
        {
            this.Frames = new List<Rectangle>();
            Rectangle frame = new Rectangle();
            frame.Width = 128;
            frame.Height = 128;
            frame.X = 228;
            frame.Y = 1000;
            this.Frames.Add(frame);
            activeFrame = 0;
            currentFrame = this.Frames[activeFrame];

        }

        protected override void InitializeConstants()
        {
            color = new Color(Color.White, 100);

            minInitialSpeed = 200;
            maxInitialSpeed = 300;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = .1f;
            maxLifetime = 0.5f;

            minScale = .25f;
            maxScale = .25f + .625f;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.Additive;
            DrawOrder = 200; // higher numbers are in front of lower numbers
        }

        /// <summary>
        /// Left empty so the component's automatic draw renders nothing.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }
        public void DrawHUD(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
