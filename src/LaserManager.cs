using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace SolnoVo
{
    /// <summary>
    /// A fixed pool of lasers, created once and recycled like the bullets. Owners keep the index
    /// addLaser returns to move their beam with updateLaser and to remove it early.
    /// </summary>
    public class LaserManager : DrawableGameComponent
    {
        protected List<Laser> lasers; //all the lasers
        protected int maxLasers; //total # of lasers
        protected Texture2D laserTexture;

        public LaserManager(Game game, ref Texture2D theTexture, int inputMaxLasers)
            : base(game)
        {
            laserTexture = theTexture;
            maxLasers = inputMaxLasers;

            //init all the individual lasers
            lasers = new List<Laser>(inputMaxLasers);
            while (lasers.Count < maxLasers)
            {
                Laser theLaser = new Laser(Game, ref laserTexture);
                theLaser.Initialize();

                lasers.Add(theLaser);
                theLaser.Index = lasers.Count - 1; //the index, for deleting reasons
            }
        }
        public override void Initialize()
        {
            for (int i = 0; i < lasers.Count; ++i)
            {
                lasers[i].Initialize();
            }
            base.Initialize();
        }
        /// <summary>
        /// First free slot from the front; -1 when every laser is live.
        /// </summary>
        private int FindUsableObject()
        {
            for (int i = 0; i < lasers.Count; ++i)
            {
                if (lasers[i].exists == false)
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// Starts a laser in a free slot and returns that slot, or -1 when the pool is full and
        /// nothing is fired. Type 0 is the player's pick-up laser; towers fire other types.
        /// </summary>
        public int addLaser(Vector2 inputVelocity, Vector2 startPosition, float laserRotation, PlayerIndex playerOwner, float damageMultiplier, int type)
        {
            int pos = FindUsableObject();

            if (pos != -1)
            {
                lasers[pos].ReInit(inputVelocity, startPosition, laserRotation, playerOwner, damageMultiplier, type);
                lasers[pos].Index = pos;
            }
            return pos;
        }
        /// <summary>
        /// Any slot, live or not; callers check exists.
        /// </summary>
        public Laser getLaser(int index)
        {
            return lasers[index];
        }
        /// <summary>
        /// Moves and re-aims the laser in this slot; its life keeps counting down.
        /// </summary>
        public void updateLaser(int index, Vector2 inputVelocity, Vector2 startPosition, float laserRotation, PlayerIndex playerOwner)
        {
            lasers[index].updateLaser(inputVelocity, startPosition, laserRotation, playerOwner);
        }
        //reset the lasers (on new game)
        public void Reset()
        {
            for (int i = 0; i < lasers.Count; ++i)
            {
                lasers[i].exists = false;
            }
        }
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < lasers.Count; ++i)
            {
                // A laser whose life has run out is destroyed before the exists check, so it is
                // not updated in that same frame.
                if (lasers[i].life <= 0)
                {
                    lasers[i].destroyObject();
                }
                if (lasers[i].exists == true)
                {
                    lasers[i].Update(gameTime);
                }
            }

            base.Update(gameTime);
        }
        /// <summary>
        /// The live list is returned, not a copy.
        /// </summary>
        public List<Laser> AllObjects
        {
            get
            {
                return lasers;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < lasers.Count; ++i)
            {
                if (lasers[i].exists == true)
                {
                    lasers[i].Draw(gameTime);
                }
            }

            base.Draw(gameTime);
        }
    }
}
