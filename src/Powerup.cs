/*
 * Pooled pickup sprite that is reused rather than recreated. ReInit revives it with a type that
 * picks one of eight 40x40 frames and a life of 1800 updates. Update counts that life down and
 * clears exists at zero. CheckCollision tests a box centred on the position. Draw adds an
 * occasional ten-draw sparkle on top of the base sprite.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SolnoVo.Core;

namespace SolnoVo
{
  public class Powerup : Sprite
  {

    protected Random random;
    private int index;
    public int life;
    protected Game1 game;
    private int lightIndex = -1;
    private int sparkleLife = 0;
    private Vector2 sparklePosition = new Vector2();
    private float sparkleSize;
    private float sparkleRotation;
    private Color sparkleColor;
    public int type;

    public bool exists; //whether or not this object has been spawned

    public Powerup(Game curGame, ref Texture2D theTexture)
      : base(curGame, ref theTexture)
    {
      this.game = (Game1)curGame;
      this.texture = theTexture;

      // The list order matters: ReInit uses the type directly as an index into these eight frames.
      this.Frames = new List<Rectangle>();//define the frames for the drops
      Rectangle frame = new Rectangle();
      frame.Width = 40;
      frame.Height = 40;
      frame.X = 150;
      frame.Y = 0;
      Frames.Add(frame);
      frame.X = 150;
      frame.Y = 40;
      Frames.Add(frame);
      frame.X = 190;
      frame.Y = 40;
      Frames.Add(frame);
      frame.X = 150;
      frame.Y = 80;
      Frames.Add(frame);
      frame.X = 190;
      frame.Y = 80;
      Frames.Add(frame);
      frame.X = 150;
      frame.Y = 120;
      Frames.Add(frame);
      frame.X = 190;
      frame.Y = 120;
      Frames.Add(frame);
      frame.X = 150;
      frame.Y = 160;
      Frames.Add(frame);
      this.activeFrame = 0;
      this.spriteScale = 0.75f;
    }

    public void ReInit(Vector2 startPosition, int type)
    {
      sparkleLife = 0;
      this.type = type;
      this.position = startPosition;
      this.exists = true; //it exists!
      this.life = 1800; //30 seconds of juicy life


      // The type doubles as the frame index, so it must fall within the eight frames added in the
      // constructor.
      this.activeFrame = type;

      currentFrame = frames[activeFrame];

      //update the collision bounds
      SetBounds();



    }

    public void destroyObject()
    {
      this.exists = false;
    }

    public override void Update(GameTime gameTime)
    {

      // The guard stops life at zero rather than going negative. After 1800 Updates from ReInit,
      // life reaches 0 and exists is cleared, and base.Update is skipped on that same call.
      if (life > 0)
        life--;

      if (life == 0)
        destroyObject();

      if (!exists)
        return;

      base.Update(gameTime);

    }



    private Vector2 getCenterPoint()
    {
      Vector2 returnValue = new Vector2(position.X, position.Y);
      return returnValue;
    }

    #region Public Properties

    public int Index
    {
      get { return index; }
      set { index = value; }
    }

    public override bool CheckCollision(Rectangle rect)
    {

      // The box is twice the scaled frame size and is centred on position. With a 40 px frame and
      // scale 0.75 it spans X-30 to X+30, a 60x60 area.
      Rectangle newRect = new Rectangle((int)(position.X - currentFrame.Width * spriteScale),
                                            (int)(position.Y - currentFrame.Height * spriteScale),
                                            (int)(currentFrame.Width * spriteScale * 2),
                                            (int)(currentFrame.Height * spriteScale * 2));

      return newRect.Intersects(rect);
    }



    #endregion

    public override void Draw(GameTime gameTime)
    {
      base.Draw(gameTime);
      //Sparkles
      if (sparkleLife > 0)
      {
        // sparkleLife falls by one each Draw from 10, so alpha rises from 100 to 255 at 5, then
        // fades back to 100. The colour itself stays White.
        if (sparkleLife == 10)
        {
          sparkleColor = new Color(sparkleColor, 100);
        }
        if (sparkleLife == 9)
        {
          sparkleColor = new Color(sparkleColor, 125);
        }
        if (sparkleLife == 8)
        {
          sparkleColor = new Color(sparkleColor, 150);
        }
        if (sparkleLife == 7)
        {
          sparkleColor = new Color(sparkleColor, 180);
        }
        if (sparkleLife == 6)
        {
          sparkleColor = new Color(sparkleColor, 220);
        }

        if (sparkleLife == 5)
        {
          sparkleColor = new Color(sparkleColor, 255);
        }
        if (sparkleLife == 4)
        {
          sparkleColor = new Color(sparkleColor, 200);
        }
        if (sparkleLife == 3)
        {
          sparkleColor = new Color(sparkleColor, 175);
        }
        if (sparkleLife == 2)
        {
          sparkleColor = new Color(sparkleColor, 150);
        }
        if (sparkleLife == 1)
        {
          sparkleColor = new Color(sparkleColor, 100);
        }
        SpriteBatch spriteBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
        // Source rectangle (300,0,100,100) with origin (50,50) centres the sparkle on
        // sparklePosition, scaled by sparkleSize. This relies on a SpriteBatch registered as a
        // game service.
        spriteBatch.Draw(texture, this.sparklePosition, new Rectangle(300, 0, 100, 100), this.sparkleColor, this.sparkleRotation, new Vector2(50, 50), this.sparkleSize, SpriteEffects.None, 1);
        this.sparkleLife--;
      }
      else if (Helper.RandomBetween(0, 60) < 1)
      {
        // The sparkle lands inside the frame inset by 5 px, and each coordinate is truncated to
        // whole pixels. For a 40 px frame that is position.X-15 to position.X+15.
        this.sparklePosition = new Vector2((int)Helper.RandomBetween(position.X - currentFrame.Width / 2f + 5, position.X + currentFrame.Width / 2f - 5), (int)Helper.RandomBetween(position.Y - currentFrame.Height / 2f + 5, position.Y + currentFrame.Height / 2f - 5));
        this.sparkleSize = Helper.RandomBetween(.3f, .75f);
        this.sparkleRotation = Helper.RandomBetween(0, 2);
        this.sparkleColor = Color.White;
        this.sparkleLife = 10;
      }
    }
  }
}
