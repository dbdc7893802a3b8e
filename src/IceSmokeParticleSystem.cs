using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
    /// <summary>
    /// Pale blue smoke that a frozen enemy trails; the puffs drift slowly and are as big as the
    /// enemy is (a boss's are half as big again). Like the icethrower it draws only in the HUD
    /// pass, additively; the normal Draw does nothing on purpose.
    /// </summary>
    public class IceSmokeParticleSystem : ParticleSystem
    {
        #region Declarations
        #endregion

        public IceSmokeParticleSystem(Game game, int howManyEffects, ref Texture2D texture, ref SpriteBatch spriteBatch)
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

        /// <summary>
        /// One puff at where, sized by the enemy's spriteScale.
        /// </summary>
        public void AddParticles(Vector2 where, EnemyOne enemy)
        {
            AddParticlesResized(where, enemy.spriteScale);
        }

        protected override void InitializeConstants()
        {
            // A pale blue with alpha 100 plus additive blending gives faint overlapping puffs.
            color = new Color((byte)150, (byte)200, (byte)255, (byte)100);

            minInitialSpeed = 5;
            maxInitialSpeed = 15;

            // Both values are negative, so the puffs slow down; the bounds are given high first.
            minAcceleration = -5;
            maxAcceleration = -15;

            minLifetime = .75f;
            maxLifetime = 1.5f;

            minScale = .3f;
            maxScale = .5f;

            minNumParticles = 1;
            maxNumParticles = 2;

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
