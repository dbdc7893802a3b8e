using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
    /// <summary>
    /// Rocket blasts: a burst of orange fire from the "tame explosion" frame that flies out and
    /// slows down. CollisionManager sizes it to the blast with AddParticlesResized. Like the
    /// icethrower it draws only in the HUD pass, additively over the players; the normal Draw does
    /// nothing on purpose.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion

        public ExplosionParticleSystem(Game game, int howManyEffects, ref Texture2D texture, ref SpriteBatch spriteBatch)
            : base(game, howManyEffects, ref texture, ref spriteBatch)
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

        protected override void InitializeConstants()
        {
            color = new Color(255, 150, 50);

            minInitialSpeed = 40;
            maxInitialSpeed = 100;

            // Both values are negative, so the fire slows down; the bounds are given high first.
            minAcceleration = -40;
            maxAcceleration = -100;

            minLifetime = .5f;
            maxLifetime = 1.0f;

            minScale = .3f;
            maxScale = .8f;

            minNumParticles = 10;
            maxNumParticles = 15;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.Additive;
            DrawOrder = 200; // higher numbers are in front of lower numbers
        }

        public override void Draw(GameTime gameTime)
        {
        }
        public void DrawHUD(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
