using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace SolnoVo
{
    /// <summary>
    /// This is the same fixed-pool scheme as the bullet manager, applied to bombs: the slots are
    /// created up front and then recycled.
    /// </summary>
    public class BombManager : DrawableGameComponent
    {
        protected List<Bomb> bullets; //all the bullets
        protected int maxBullets; //total # of bullets
        protected Texture2D bulletTexture;

        public BombManager(Game game, ref Texture2D theTexture, int inputMaxBullets)
            : base(game)
        {
            bulletTexture = theTexture;
            maxBullets = inputMaxBullets;
            
            //init all the individual bullets
            bullets = new List<Bomb>(inputMaxBullets);
            // The list is filled to inputMaxBullets, so the count never changes afterwards; a pool
            // of zero means no bomb is ever placed.
            while (bullets.Count < maxBullets)
            {
                //setup individual bullets
                Bomb thebullet = new Bomb(Game, ref bulletTexture);
                thebullet.Initialize();

                //add to the bullets array
                bullets.Add(thebullet);
                // Index equals the slot position because each bomb is appended at the end.
                thebullet.Index = bullets.Count - 1; //the index, for deleting reasons
            }
        }
        public override void Initialize()
        {
            for (int i = 0; i < bullets.Count; ++i)
            {
                bullets[i].Initialize();
            }
            base.Initialize();
        }
        /// <summary>
        /// Returns the first bomb that is not live, or -1 when all of them are in use.
        /// </summary>
        private int FindUsableObject() //finds if there's a bullet that can be used
        {
            for (int i = 0; i < bullets.Count; ++i)
            {
                if (bullets[i].exists == false)
                {
                    return i;
                }
            }

            return -1;
        }
        //this should be the add bullet function
        //it will look for available bullets and use them
        //defaults of game - input bullet speed, , startPosition,bulletRotation
        public void addBomb(Vector2 inputVelocity, Vector2 startPosition, float bulletRotation,PlayerIndex playerOwner)
        {
            int pos = FindUsableObject();
            
            // If every bomb is active, the request is dropped without any error.
            if (pos != -1) //if pos is -1 no bullet was available, so nothing is shot
            {
                bullets[pos].ReInit(inputVelocity, startPosition, bulletRotation,playerOwner); //start the bullet
                // The slot index is reassigned so the recycled bomb refers to its own position.
                bullets[pos].Index = pos; //so it can delete itself
            }
        }
        //reset the bullets (on new life, etc.)
        public void Reset()
        {
            // Marks every bomb free without resetting its other fields; ReInit sets those when the
            // slot is reused.
            for (int i = 0; i < bullets.Count; ++i)
            {
                bullets[i].exists = false;
            }
        }
        //to update the bullets, depending on if they're alive or dead
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < bullets.Count; ++i)
            {
                // Expired bombs are destroyed before the update check, so a spent bomb gets no
                // further update.
                if (bullets[i].life <= 0)
                {
                    bullets[i].destroyObject();
                }
                if (bullets[i].exists == true)
                {
                    bullets[i].Update(gameTime);
                }
            }

            base.Update(gameTime);
        }
        /// <summary>
        /// This hands out the underlying list, so outside changes affect the pool directly.
        /// </summary>
        public List<Bomb> AllBullets
        {
            get
            {
                return bullets;
            }
        }

        //to draw the bullets
        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < bullets.Count; ++i)
            {
                if (bullets[i].exists == true)
                {
                    bullets[i].Draw(gameTime);
                }
            }

            base.Draw(gameTime);
        }
        //shadows arent used for bombs
        public void DrawHUD(GameTime gameTime)
        {
            // Only live bombs draw their HUD part.
            for (int i = 0; i < bullets.Count; ++i)
            {
                if (bullets[i].exists == true)
                {
                    bullets[i].DrawHUD(gameTime);
                }
            }
        }
    }
}
