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
    /// A fixed pool of bullets is created once and recycled; no bullet is ever added or removed
    /// after construction, so the pool size caps how many shots can be on screen at once.
    /// </summary>
    public class BulletManager : DrawableGameComponent
    {
        protected List<BulletBasic> bullets; //all the bullets
        protected int maxBullets; //total # of bullets
        protected Texture2D bulletTexture;

        public BulletManager(Game game, ref Texture2D theTexture, int inputMaxBullets)
            : base(game)
        {
            bulletTexture = theTexture;
            maxBullets = inputMaxBullets;
            
            //init all the individual bullets
            bullets = new List<BulletBasic>(inputMaxBullets);
            // Every slot is filled here, so the pool always holds exactly inputMaxBullets entries;
            // zero or a negative value leaves it empty and every shot is dropped.
            while (bullets.Count < maxBullets)
            {
                //setup individual bullets
                BulletBasic thebullet = new BulletBasic(Game, ref bulletTexture);
                thebullet.Initialize();

                //add to the bullets array
                bullets.Add(thebullet);
                // Index matches the bullet's slot in the list, since each one is added at the end.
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
        /// Takes the first free slot from the front, so low slots are reused first; returns -1 when
        /// every bullet is live.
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
        public void addBulletBasic(Vector2 inputVelocity, Vector2 startPosition, float bulletRotation,bool chargedShot,float multiplier,PlayerIndex playerOwner)
        {
            int pos = FindUsableObject();
            
            // When the pool is full, the shot is silently dropped rather than growing the list.
            if (pos != -1) //if pos is -1 no bullet was available, so nothing is shot
            {
                bullets[pos].ReInit(inputVelocity, startPosition, bulletRotation,chargedShot,multiplier,playerOwner); //start the bullet
                // The Index is set again on reuse so it always matches the slot this bullet
                // occupies.
                bullets[pos].Index = pos; //so it can delete itself
            }
        }
        //reset the bullets (on new life, etc.)
        public void Reset()
        {
            // Only clears the exists flag; the other bullet state stays as it was until ReInit
            // runs on the next shot.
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
                // A bullet whose life has run out is destroyed before the exists check, so it is
                // not updated in that same frame if destroyObject clears exists.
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
        /// The live list is returned, not a copy, so callers see and can change the pool itself.
        /// </summary>
        public List<BulletBasic> AllBullets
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
        //draw shadows
        public void DrawShadow()
        {
            for (int i = 0; i < bullets.Count; ++i)
            {
                if (bullets[i].exists == true)
                {
                    bullets[i].DrawShadow();
                }
            }
        }
    }
}
