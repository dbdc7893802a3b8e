using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
    /// <summary>
    /// A ring of small white sparkles that fly out from a barrier as it is upgraded to a floor
    /// light. Like the icethrower it draws only in the HUD pass, additively over the players; the
    /// normal Draw does nothing on purpose.
    /// </summary>
    public class SparkleParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion

        public SparkleParticleSystem(Game game, int howManyEffects, ref Texture2D texture, ref SpriteBatch spriteBatch)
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
            color = Color.White;

            minInitialSpeed = 50;
            maxInitialSpeed = 150;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = .5f;
            maxLifetime = 1.0f;

            minScale = .1f;
            maxScale = .3f;

            minNumParticles = 10;
            maxNumParticles = 15;

            minRotationSpeed = -MathHelper.Pi;
            maxRotationSpeed = MathHelper.Pi;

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
