/*
 * Keeps a fixed-size pool of Barrier objects that are created once in the constructor and then
 * reused: addBarrier revives the first slot whose exists flag is false, and Reset clears every
 * flag. Update, Draw, DrawHUD and DrawShadow pass calls on only to slots that currently exist.
 * Update also calls destroyObject on any slot whose life is at or below zero. The count methods
 * and the AllObjects and GetObject accessors read the same list, so what they see depends on the
 * exists flags set through these methods.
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


namespace SolnoVo
{
    public class BarrierManager : DrawableGameComponent
    {
        /// <summary>
        /// One entry per slot; its length is fixed at maxObjects, and slots are recycled rather
        /// than removed.
        /// </summary>
        protected List<Barrier> objects;
        protected int maxObjects;
        protected Texture2D theTexture;

        public BarrierManager(Game game, ref Texture2D inputTexture, int inputMaxObjects)
            : base(game)
        {
            // set inputs
            theTexture = inputTexture;
            maxObjects = inputMaxObjects;

            // init the object list
            objects = new List<Barrier>(inputMaxObjects);

            // and populate it
            while (objects.Count < maxObjects)
            {
                // Every slot is built up front, so the pool does not allocate while the game runs.
                // Index is set after Add so that Count - 1 is the slot just filled, giving 0, 1
                // and 2 for a pool of three.
                Barrier curBarrier = new Barrier(this.Game, ref theTexture);
                curBarrier.Initialize();
                objects.Add(curBarrier);

                curBarrier.Index = objects.Count - 1;
            }
        }

        public override void Initialize()
        {
            // initialize all members
            for (int i = 0; i < objects.Count; i++)
            {
                // Each barrier was already initialized once in the constructor; this pass runs
                // Initialize on each of them again when the component itself is initialized.
                objects[i].Initialize();
            }
            base.Initialize();
        }

        private int FindUsableObject()
        {
            // Returns the lowest free slot, so with slots 0 and 1 existing and slot 2 free the
            // answer is 2; -1 means every slot is in use.
            for (int i = 0; i < objects.Count; i++)
            {
                if (!objects[i].exists)
                    return i;
            }
            return -1;
        }

        private void queueTooltip()
        {
            RoundManager roundManager = (RoundManager)Game.Services.GetService(typeof(RoundManager));
            roundManager.firstBarrierBuilt = true;
        }

        public bool addBarrier(Vector2 startPosition, float startRotation, PlayerIndex playerOwner, bool isReserved, int type, bool isPlayerSpawned)
        {
            // The RoundManager flag is set before the pool is checked, so a player-spawned request
            // marks the first barrier as built even when addBarrier then returns false.
            if (isPlayerSpawned)
                queueTooltip();

            int freeIndex = FindUsableObject();
            if (freeIndex != -1)
            {
                objects[freeIndex].ReInit(startPosition, startRotation, playerOwner, isReserved, type, isPlayerSpawned);
                objects[freeIndex].Index = freeIndex;
            }
            else
            {
                // A full pool rejects the request without replacing any existing barrier.
                return false;
            }
            return true;
        }

        public void Reset()
        {
            // destroy all objects
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].exists = false;
            }
        }

        /// <summary>
        /// Allows the BarrierManager to update its objects.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                // The life test runs for every slot, existing or not, and before the exists test,
                // so whatever destroyObject changes is seen by the exists test in the same pass.
                if (objects[i].life <= 0)
                    objects[i].destroyObject();

                if (objects[i].exists)
                    objects[i].Update(gameTime);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Accesses all the objects, including non-existent ones. Treat it as readonly.
        /// Use this only if you need to iterate all objects, even non-existent ones.
        /// </summary>
        public List<Barrier> AllObjects
        {
            get
            {
                // Returns the live list itself, so changes made through it affect the pool
                // directly.
                return objects;
            }
        }

        /// <summary>
        /// Allows random access to all the objects. This is different than AllObjects, because you can
        /// set and get non-existent objects
        /// </summary>
        /// <param name="index">the index into the object array</param>
        /// <returns></returns>
        public Barrier GetObject(int index)
        {
            return objects[index];
        }

        public int NumExistingObjects()
        {
            int count = 0;
            for (int k = 0; k < objects.Count; k++)
            {
                if (objects[k].exists && !objects[k].isReserved && objects[k].isPlayerSpawned)
                    count++;
            }
            return count;
        }

        public int NumExistingForcefields()
        {
            int count = 0;
            for (int k = 0; k < objects.Count; k++)
            {
                if (objects[k].exists && objects[k].type == 1)
                    count++;
            }
            return count;
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].Draw(gameTime);
            }
            base.Draw(gameTime);
        }

        public void DrawHUD(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawHUD(gameTime);
            }
            base.Draw(gameTime);
        }

        public void DrawShadow()
        {
            // Draws shadows for existing barriers only; unlike Draw and DrawHUD it takes no
            // GameTime and calls no base method.
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawShadow();
            }
        }
    }
}
