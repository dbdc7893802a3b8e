/*
 * Owns the list of Player objects, creates players on request with a marine texture chosen by
 * PlayerIndex, and passes the game loop on to them. Update destroys players whose life has run out
 * and updates the rest. The Draw, DrawHUD, DrawGround, DrawShield, DrawShadow and DrawBase passes
 * each visit only players whose exists flag is set, which lets the caller layer those passes in
 * its own order. Players are never removed from the list, so the Index that addPlayer assigns
 * keeps pointing at the same player.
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
    public class PlayerManager : DrawableGameComponent
    {
        protected List<Player> objects;
        /// <summary>
        /// Upper bound on the list size, and also the list's initial capacity.
        /// </summary>
        protected int maxObjects;

        protected Texture2D theTexture;

        protected Texture2D marineRed;
        protected Texture2D marineBlue;
        protected Texture2D marineGreen;
        protected Texture2D marineYellow;

        protected SpriteFont font;

        public PlayerManager(Game game, ref Texture2D inputTexture, ref Texture2D inputMarineRed, ref Texture2D inputMarineBlue, ref Texture2D inputMarineGreen, ref Texture2D inputMarineYellow, int inputMaxObjects, SpriteFont font)
            : base(game)
        {
            this.font = font;
            theTexture = inputTexture;
            marineRed = inputMarineRed;
            marineBlue = inputMarineBlue;
            marineGreen = inputMarineGreen;
            marineYellow = inputMarineYellow;
            maxObjects = inputMaxObjects;
            objects = new List<Player>(inputMaxObjects);
        }

        public override void Initialize()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Initialize();
            }

            base.Initialize();
        }

        /// <summary>
        /// Returns the position of the first player whose exists flag is false, or -1 when every
        /// player exists or the list is empty.
        /// </summary>
        private int FindUsableObject()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (!objects[i].exists)
                    return i;
            }
            return -1;
        }


        /// <summary>
        /// Appends a new player only while the list holds fewer than maxObjects entries; beyond
        /// that the call does nothing. Each new player is initialized right away and gets its list
        /// position as Index, so a player added after this component's Initialize is ready to
        /// update.
        /// </summary>
        public void addPlayer(Vector2 startPosition, float startRotation, PlayerIndex playerID)
        {
            int index = FindUsableObject();

            
                if (objects.Count < maxObjects)
                {
                    // Red is the fallback, so any PlayerIndex other than Two, Three or Four gets
                    // the red marine.
                    Texture2D theMarine = marineRed;
                    if (playerID == PlayerIndex.One)
                        theMarine = marineRed;
                    if (playerID == PlayerIndex.Two)
                        theMarine = marineBlue;
                    if (playerID == PlayerIndex.Three)
                        theMarine = marineGreen;
                    if (playerID == PlayerIndex.Four)
                        theMarine = marineYellow;
                    Player spawnObject = new Player(Game, ref theTexture, ref theMarine, playerID, font);
                    spawnObject.Initialize();
                    objects.Add(spawnObject);
                    spawnObject.Index = objects.Count - 1;
                }
        }


        /// <summary>
        /// Resets each player and hides it. The players stay in the list, so they still count
        /// toward maxObjects when addPlayer is called later.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Reset();
                objects[i].exists = false;
            }
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                // The life check comes before the exists check, so destroyObject is called ahead
                // of a player's own Update in the same pass; a life of exactly 0 counts as run
                // out.
                if (objects[i].life <= 0f)
                    objects[i].destroyObject();
                if (objects[i].exists == true)
                {
                    objects[i].Update(gameTime);
                }
            }
            base.Update(gameTime);
        }

        public List<Player> AllObjects
        {
            get { return objects; }
        }

        /// <summary>
        /// Returns the first player with a matching playerIndex, whether or not its exists flag is
        /// set, or null when no such player has been added.
        /// </summary>
        public Player GetPlayer(PlayerIndex playerIndex)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                Player tempPlayer = objects[i];
                if (tempPlayer.playerIndex == playerIndex)
                    return tempPlayer;
            }

            return null;
        }

        /// <summary>
        /// Draws only players whose exists flag is set; unlike DrawShield, this pass does not call
        /// base.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].Draw(gameTime);
            }
        }

        public void DrawHUD(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawHUD(gameTime);
            }
        }

        public void DrawGround(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawGround(gameTime);
            }
         }

        public void DrawShield(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawShield(gameTime);
            }
            base.Draw(gameTime);
        }

        public void DrawShadow()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawShadow();
            }
        }

        public void DrawBase(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawBase(gameTime);
            }
        }
    }
}
