/*
 * Keeps a fixed pool of LaserTower components, all created and initialised in the constructor, and
 * reuses them instead of allocating new towers. addTower arms the lowest free slot through ReInit
 * and returns false when every slot is in use. Reset only clears each slot's exists flag. Update
 * retires towers whose life has dropped to zero or below and updates the rest, and the draw
 * methods pass each pass (main, shadow, ground, HUD) on to existing towers only.
 */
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
    public class LaserTowerManager : DrawableGameComponent
    {
        /// <summary>
        /// The pool. A slot is free while its tower's exists flag is false, and a tower's place in
        /// this list is its Index.
        /// </summary>
        protected List<LaserTower> objects;
        /// <summary>
        /// Set once in the constructor; the list never grows past it.
        /// </summary>
        protected int maxObjects;
        protected Texture2D theTexture;
        
        // init
        public LaserTowerManager(Game game, ref Texture2D inputTexture, int inputMaxObjects)
            : base(game)
        {
            theTexture = inputTexture;
            maxObjects = inputMaxObjects;
            // init our array of towers up to our max number of objects
            // these are not uninitialized towers until they have ReInit called
            objects = new List<LaserTower>(inputMaxObjects);
            // With inputMaxObjects of 0 the loop never runs, so addTower always returns false.
            while (objects.Count < maxObjects)
            {
                LaserTower newObject = new LaserTower(Game, ref theTexture);
                // Each tower is initialised here and again by this manager's own Initialize.
                newObject.Initialize();
                objects.Add(newObject);
                // The index is the position just filled, so the third tower added gets 2.
                newObject.Index = objects.Count - 1;
            }
        }
        public override void Initialize()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Initialize();
            }
            base.Initialize();
        }

        #region ObjectActions
        // finds an unused tower
        private int FindUsableObject()
        {
            // The scan starts at slot 0, so the lowest free slot is reused first.
            for (int i = 0; i < objects.Count; i++)
            {
                if (!objects[i].exists)
                {
                    return i;
                }
            }
            return -1;
        }
        private void queueTooltip()
        {
            RoundManager roundManager = (RoundManager)Game.Services.GetService(typeof(RoundManager));
            roundManager.firstLaserTowerBuilt = true;
        }
        /// <summary>
        /// Will add a new tower to play area.
        /// </summary>
        /// isReserved = towers built at start of round which cannot be destroyed.
        public bool addTower(Vector2 startPosition, float startRotation, PlayerIndex playerOwner, bool isReserved, bool isPlayerSpawned)
        {
            // The round manager's flag is raised before the pool is checked, so it is set even
            // when no slot is free.
            if (isPlayerSpawned)
            {
                queueTooltip();
            }
            int objectToUse = FindUsableObject();
            if (objectToUse != -1)
            {
                // re-arm the object to life
                objects[objectToUse].ReInit(startPosition, startRotation, playerOwner, isReserved, isPlayerSpawned);
                // Keeps Index equal to the slot that ReInit just armed.
                objects[objectToUse].Index = objectToUse;
            }
            else
            {
                // The object pool is depleted!
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Only the flags are cleared here; destroyObject is not called.
        /// </summary>
        public void Reset()
        {
            //reset game objects here
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].exists = false;
            }
        }
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                // A tower with life at or below zero is destroyed before the exists check in the
                // same pass, so it is not updated that frame. Free slots go through this check
                // too.
                if (objects[i].life <= 0)
                {
                    objects[i].destroyObject();
                }
                if (objects[i].exists)
                {
                    objects[i].Update(gameTime);
                }
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Returns the pool list itself, not a copy, so callers see every slot, free ones included.
        /// </summary>
        public List<LaserTower> AllObjects
        {
            get { return objects; }
        }
        public int NumExistingObjects()
        {
            int numTotal = 0;
            for (int i = 0; i < objects.Count; i++)
            {
                // Only towers that exist, are not reserved and were spawned by a player are
                // counted.
                if (objects[i].exists && !objects[i].isReserved && objects[i].isPlayerSpawned)
                {
                    numTotal++;
                }
            }
            return numTotal;
        }

        #region DrawObjects
        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    objects[i].Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }
        public void DrawShadow()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    objects[i].DrawShadow();
                }
            }
        }
        public void DrawGround(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    objects[i].DrawGround(gameTime);
                }
            }
        }
        public void DrawHUD(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    objects[i].DrawHUD(gameTime);
                }
            }
        }
        #endregion DrawObjects
    }
}
