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
    /// A fixed pool of rockets, fired by players with the rocket pick-up and by rocket towers. No
    /// rocket is added or removed after construction, so the pool size caps how many fly at once.
    /// </summary>
    public class RocketManager : DrawableGameComponent
    {
        protected List<Rocket> rockets; //all the rockets
        protected int maxRockets; //total # of rockets
        protected Texture2D rocketTexture;

        public RocketManager(Game game, ref Texture2D theTexture, int inputMaxRockets)
            : base(game)
        {
            rocketTexture = theTexture;
            maxRockets = inputMaxRockets;

            //init all the individual rockets
            rockets = new List<Rocket>(inputMaxRockets);
            while (rockets.Count < maxRockets)
            {
                Rocket theRocket = new Rocket(Game, ref rocketTexture);
                theRocket.Initialize();

                rockets.Add(theRocket);
                theRocket.Index = rockets.Count - 1; //the index, for deleting reasons
            }
        }
        public override void Initialize()
        {
            for (int i = 0; i < rockets.Count; ++i)
            {
                rockets[i].Initialize();
            }
            base.Initialize();
        }
        /// <summary>
        /// First free slot from the front; -1 when every rocket is live.
        /// </summary>
        private int FindUsableObject()
        {
            for (int i = 0; i < rockets.Count; ++i)
            {
                if (rockets[i].exists == false)
                {
                    return i;
                }
            }

            return -1;
        }
        /// <summary>
        /// Fires a rocket from a free slot; when the pool is full the shot is dropped. target may be
        /// null, and then the rocket flies straight.
        /// </summary>
        public void addBulletBasic(Vector2 inputVelocity, Vector2 startPosition, float bulletRotation, PlayerIndex playerOwner, EnemyOne target, bool isPlayerOwned, bool isReserved, float damageMult, float rangeMultiplier)
        {
            int pos = FindUsableObject();

            if (pos != -1) //if pos is -1 no rocket was available, so nothing is shot
            {
                rockets[pos].ReInit(inputVelocity, startPosition, bulletRotation, playerOwner, target, isPlayerOwned, isReserved, damageMult, rangeMultiplier);
                rockets[pos].Index = pos; //so it can delete itself
            }
        }
        //reset the rockets (on new game)
        public void Reset()
        {
            for (int i = 0; i < rockets.Count; ++i)
            {
                rockets[i].exists = false;
            }
        }
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < rockets.Count; ++i)
            {
                // A rocket whose life has run out is destroyed before the exists check, so it is
                // not updated in that same frame.
                if (rockets[i].life <= 0)
                {
                    rockets[i].destroyObject();
                }
                if (rockets[i].exists == true)
                {
                    rockets[i].Update(gameTime);
                }
            }

            base.Update(gameTime);
        }
        /// <summary>
        /// The live list is returned, not a copy.
        /// </summary>
        public List<Rocket> AllBullets
        {
            get
            {
                return rockets;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < rockets.Count; ++i)
            {
                if (rockets[i].exists == true)
                {
                    rockets[i].Draw(gameTime);
                }
            }

            base.Draw(gameTime);
        }
        //draw shadows
        public void DrawShadow()
        {
            for (int i = 0; i < rockets.Count; ++i)
            {
                if (rockets[i].exists == true)
                {
                    rockets[i].DrawShadow();
                }
            }
        }
    }
}
