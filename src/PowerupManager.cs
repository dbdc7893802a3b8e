/*
 * Runs a fixed pool of Powerup objects plus the timers that decide when new ones appear.
 * spawnCooldown is a window in ticks during which spawns may happen, and spawnTimer counts down to
 * the next spawn inside it. Bomb time, with its own countdown, swaps random types for Bomb and
 * HealthAid and spaces spawns evenly. Each Update shrinks the window, advances bomb time, runs
 * destroyObject on powerups whose life has reached zero, updates live ones, then spawns if the
 * delay is spent. addPowerup reads the RoundManager service and the action scene's map, so both
 * must exist before spawning starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolnoVo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SolnoVo
{
    public class PowerupManager : DrawableGameComponent
    {
        protected List<Powerup> objects;
        protected int maxObjects;
        protected Texture2D theTexture;

        /// <summary>
        /// Ticks left until the next spawn attempt.
        /// </summary>
        protected int spawnTimer;
        /// <summary>
        /// Ticks left in the spawn window; nothing spawns once this reaches 0.
        /// </summary>
        protected int spawnCooldown;
        public bool isBombTime;
        /// <summary>
        /// Position 0, 1 or 2 in the bomb-time type cycle.
        /// </summary>
        int bombTimePowerup;
        /// <summary>
        /// Ticks of bomb time remaining.
        /// </summary>
        protected int bombTimeCooldown;

        protected Game1 game;

        public PowerupManager(Game curGame, ref Texture2D inputTexture, int inputMaxObjects)
            : base(curGame)
        {
            game = (Game1)curGame;
            theTexture = inputTexture;
            maxObjects = inputMaxObjects;

            objects = new List<Powerup>(inputMaxObjects);
            while (objects.Count < maxObjects)
            {
                Powerup newObject = new Powerup(Game, ref theTexture);
                newObject.Initialize();
                objects.Add(newObject);
                newObject.Index = objects.Count - 1;
            }

            // No spawn window at start, so nothing appears until startSpawningPowerups is called.
            spawnCooldown = 0;
        }

        public void Reset()
        {
            // Frees every slot and closes the window; spawnTimer and bomb time are left as they
            // were.
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].exists = false;
            }
            spawnCooldown = 0;
        }

        public void startSpawningPowerups(int ticksToSpawnFor)
        {
            // Example: startSpawningPowerups(3000) opens a 3000-tick window, with the first spawn
            // after a random delay of up to 1500 ticks.
            spawnCooldown = ticksToSpawnFor;
            spawnTimer = (int)Helper.RandomBetween(0, 1500);
        }

        public override void Initialize()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Initialize();
            }
            base.Initialize();
        }
        private int FindUsableObject()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == false)
                {
                    return i;
                }
            }
            return -1;
        }

        public void addPowerup()
        {
            int powerupType;
            RoundManager roundManager = (RoundManager)Game.Services.GetService(typeof(RoundManager));
            // Rerolls until the type is allowed: before round 20, the laser is never kept.
            do
            {
                if (!isBombTime)
                {
                    // The random value is truncated to an int, so a result between 0 and 7.99
                    // gives a type from 0 to 7.
                    powerupType = (int)Helper.RandomBetween(0, 7.99f);
                }
                else
                {
                    // bombTimePowerup cycles 0, 1, 2. In Survival, every third bomb-time spawn,
                    // starting with the first, is HealthAid and the rest are Bomb.
                    if (bombTimePowerup == 0 && game.gameType == (int)GameType.Survival)
                    {
                        powerupType = (int)PowerupType.HealthAid;
                    }
                    else
                    {
                        powerupType = (int)PowerupType.Bomb;
                    }
                    bombTimePowerup++;
                    if (bombTimePowerup > 2) { bombTimePowerup = 0; }
                }
            } while (roundManager.roundNum < 20 && powerupType == (int)PowerupType.Laser);
            // The tile is picked before checking for a free slot, so when the pool is full the
            // chosen type and tile are simply dropped.
            Vector2 tileVector = findOpenSpace();
            int index = FindUsableObject();
            if (index != -1)
            {
                objects[index].ReInit(tileVector, powerupType);
                objects[index].Index = index;
            }
        }

        /// <summary>
        /// Tries up to 1000 random tiles, skipping the outer border, and returns the center of the
        /// first clear one. If none is found it returns Vector2.One, and addPowerup still places
        /// the powerup there.
        /// </summary>
        protected Vector2 findOpenSpace()
        {
            MapLocation loc = new MapLocation(1, 1);
            int count = 0;
            bool done = false;
            Map map = game.actionScene.map;
            while (!done && count < 1000)
            {
                // The range 1 to Width - 2 keeps picks off the edge rows and columns; on a 10-wide
                // map x comes from 1 to 8 before truncation.
                loc = new MapLocation((int)Helper.RandomBetween(1, map.Width - 2), (int)Helper.RandomBetween(1, map.Height - 2));
                if (map.IsTileClear(loc))
                {
                    done = true;
                }
                count++;
            }
            if (done)
            {
                return map.GetTileCenter(loc);
            }
            else
            {
                return Vector2.One;
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (spawnCooldown > 0)
            {
                // The window shrinks before the spawn check, so a window of N ticks allows spawns
                // on at most its first N - 1 updates. With spawnCooldown at 1, it drops to 0 and
                // no spawn happens.
                spawnCooldown--;
            }
            updateBombTime();

            for (int i = 0; i < objects.Count; i++)
            {
                // destroyObject runs for any slot whose life is at or below zero, live or not,
                // before that slot's Update.
                if (objects[i].life <= 0)
                {
                    objects[i].destroyObject();
                }
                if (objects[i].exists == true)
                {
                    objects[i].Update(gameTime);
                }
            }

            // A spawn needs both timers: the delay must be spent and the window still open. Bomb
            // time alone does not open the window.
            if (spawnTimer > 0)
            {
                spawnTimer--;
            }
            else if (spawnCooldown > 0)
            {
                addPowerup();
                if (!isBombTime)
                {
                    spawnTimer = (int)Helper.RandomBetween(0, 1500);
                }
                else
                {
                    // During bomb time spawns are evenly spaced: every 200 ticks in Defense,
                    // otherwise every 150.
                    if (game.gameType == (int)GameType.Defense)
                    {
                        spawnTimer = 200;
                    }
                    else
                    {
                        spawnTimer = 150;
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Bomb time from spawnBombTime(N) stays on for exactly N updates. Each of those updates
        /// decrements the count, and the update after it reaches 0 turns bomb time off before the
        /// spawn check.
        /// </summary>
        private void updateBombTime()
        {
            if (!isBombTime)
            {
                return;
            }
            if (bombTimeCooldown == 0)
            {
                isBombTime = false;
                return;
            }
            bombTimeCooldown--;
        }

        /// <summary>
        /// spawnTimer = 0 makes the first bomb spawn on the next update if the window is open.
        /// Resetting bombTimePowerup makes that first one HealthAid in Survival.
        /// </summary>
        public void spawnBombTime(int ticksToSpawnFor)
        {
            bombTimeCooldown = ticksToSpawnFor;
            isBombTime = true;
            spawnTimer = 0;
            bombTimePowerup = 0;
        }

        /// <summary>
        /// Returns the pool list itself, so changes made through it affect the manager.
        /// </summary>
        public List<Powerup> AllObjects
        {
            get
            {
                return objects;
            }
        }

        /// <summary>
        /// Counts free slots as maxObjects minus live ones, never below 0; with 5 slots and 2 live
        /// it returns 3.
        /// </summary>
        public int PowerupsLeft()
        {
            int count = maxObjects;
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    count--;
                }
            }
            if (count < 0)
            {
                return 0;
            }
            return count;
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == true)
                {
                    objects[i].Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Separate shadow pass; the caller decides its order relative to Draw.
        /// </summary>
        public void DrawShadow()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == true)
                {
                    objects[i].DrawShadow();
                }
            }
        }
    }
}
