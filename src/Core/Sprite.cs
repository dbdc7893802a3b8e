using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo.Core
{
    /// <summary>
    /// A textured game object drawn from one source rectangle of a sprite sheet. The fields are
    /// written member-wise by the pooled objects, and drawing goes into the SpriteBatch that Game1
    /// has open, so Draw never calls Begin or End.
    /// </summary>
    public class Sprite : DrawableGameComponent
    {
        #region Declarations
        public Texture2D texture;
        public Vector2 position;
        public float spriteRotation;
        public float spriteScale = 1f;
        public float spriteDepth;
        public Color spriteColor = Color.White;
        public SpriteEffects spriteEffect = SpriteEffects.None;
        public Rectangle currentFrame;
        public int activeFrame;
        public bool shadowEnabled = true;
        protected Rectangle curBounds;
        protected List<Rectangle> frames = new List<Rectangle>();
        #endregion Declarations

        public Sprite(Game game, ref Texture2D theTexture)
            : base(game)
        {
            texture = theTexture;
        }

        public List<Rectangle> Frames
        {
            get { return frames; }
            set { frames = value; }
        }

        /// <summary>
        /// The bounds are the drawn frame, scaled, centred on the position.
        /// </summary>
        public virtual void SetBounds()
        {
            int width = (int)(currentFrame.Width * spriteScale);
            int height = (int)(currentFrame.Height * spriteScale);
            curBounds = new Rectangle((int)position.X - width / 2, (int)position.Y - height / 2, width, height);
        }

        public virtual Rectangle GetBounds()
        {
            return curBounds;
        }

        public virtual bool CheckCollision(Rectangle rect)
        {
            return GetBounds().Intersects(rect);
        }

        public override void Update(GameTime gameTime)
        {
            SetBounds();
            base.Update(gameTime);
        }

        /// <summary>
        /// The frame in black at alpha 80, offset 5 right and 5 up.
        /// </summary>
        public virtual void DrawShadow()
        {
            if (!shadowEnabled)
            {
                return;
            }
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            spriteBatch.Draw(texture, new Vector2(position.X + 5f, position.Y - 5f), currentFrame,
                new Color(Color.Black, 80), spriteRotation, Origin(), spriteScale, spriteEffect, spriteDepth);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            spriteBatch.Draw(texture, position, currentFrame, spriteColor, spriteRotation, Origin(),
                spriteScale, spriteEffect, spriteDepth);
            base.Draw(gameTime);
        }

        private Vector2 Origin()
        {
            return new Vector2(currentFrame.Width / 2f, currentFrame.Height / 2f);
        }
    }
}
