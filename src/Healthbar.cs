/*
 * Draws a 100-pixel-wide health bar from one texture. One source strip at y 50 is the background,
 * and a strip at y 60 is cut to life pixels wide for the fill. ReInit places and scales the bar
 * and sets life. While exists is set, Update clamps life to 0–100. DrawHUD draws only when
 * isVisible is set, so showing the bar is controlled apart from whether it exists.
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
using SolnoVo.Core;

namespace SolnoVo
{
    public class Healthbar : Sprite
    {
        protected Random random;
        private int index;
        public int life;
        protected Game1 game;
        public bool isVisible;
        public bool exists;
     

        public Healthbar(Game curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;
            shadowEnabled = false;

            //create frame...
            Frames = new List<Rectangle>();
            // Rectangle is a struct, so changing X and Y after the first Add leaves the stored
            // first frame unchanged. The two frames are both 100x5, with Y at 50 and 60.
            Rectangle theFrame = new Rectangle();
            theFrame.Width = 100;
            theFrame.Height = 5;
            theFrame.X = 0;
            theFrame.Y = 50;
            Frames.Add(theFrame);

            theFrame.X = 0;
            theFrame.Y = 60;
            Frames.Add(theFrame);

            activeFrame = 0;

        }       

        public void ReInit(Vector2 startPosition, int curLife, float scale)
        {
            spriteScale = scale;
            position = startPosition;
            exists = true;
            life = curLife;
            // currentFrame is the rectangle the base sprite draws, so this picks frame 0, the
            // background strip.
            currentFrame = frames[activeFrame];
        }

        public void destroy()
        {
            exists = false;
        }

      
        public override void Update(GameTime gameTime)
        {
            if(exists == false)
            {
                return;
            }


            if (life > 100)
            {
                life = 100;
            }

            if (life < 0)
            {
                life = 0;
            }

            base.Update(gameTime);
        }

        private Vector2 getCenterPoint()
        {
            return new Vector2(position.X, position.Y);
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public override void Draw(GameTime gameTime)
        {
            
        }

        public void DrawHUD(GameTime gameTime)
        {
            if (isVisible == false)
            {
                return;
            }

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

           

            // The fill is one pixel per life point. For example, life 40 gives a 40x5 strip taken
            // from the left of the y 60 row.
            Rectangle lifeFrame = new Rectangle(0, 60, life, 5);
            // The origin is the full frame's centre, (50, 2.5), for the fill too, so a shorter
            // fill keeps its left edge on the background's left edge.
            Vector2 sourceCenter = new Vector2(currentFrame.Width / 2.0f, currentFrame.Height / 2.0f);

            // The background is drawn first so the fill drawn next sits on top of it.
            base.Draw(gameTime);

            spriteBatch.Draw(texture, position, lifeFrame, spriteColor, spriteRotation, sourceCenter, spriteScale, SpriteEffects.None, 0.0f);
        }

        


    }
}
