using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolnoVo.Core;

namespace SolnoVo
{
    /// <summary>
    /// One pooled light of the LightEngine. It is drawn into the light map as the light texture
    /// range pixels across, in spriteColor; a flashlight (type 1) is the same pool of light set
    /// ahead of its position along spriteRotation, the player's flashlight cone.
    /// Life follows the LightEngine: a negative life is a light that stays until it is destroyed,
    /// a positive one counts down one per update and frees the slot at 0. Only a light with a
    /// positive life reveals enemies (CollisionManager), so the form of ReInit that owners call
    /// every update (updateLight, and addNewLight with a type) sets life to 2: the LightEngine,
    /// which updates before the owners, takes it to 1, and the owner's next call sets it back.
    /// Flares, bombs, the players' lights and the sun and dusk lights are all kept that way, and
    /// a light whose owner stops calling frees itself two updates later.
    /// </summary>
    public class LightSource : Sprite
    {
        #region Declarations
        private int index;
        public int life;
        public bool exists;
        public float range;
        public bool isFlashlight;
        protected Game1 game;
        #endregion Declarations

        #region Constructors
        public LightSource(Game1 curGame, ref Texture2D theTexture)
            : base(curGame, ref theTexture)
        {
            game = curGame;
            texture = theTexture;
        }
        #endregion Constructors

        #region Public Methods
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Arms the light with the given life; -1 keeps it until destroyed.
        /// </summary>
        public void ReInit(Color color, float inputRange, Vector2 startPosition, float inputRotation, int startLife, bool inputIsFlashlight)
        {
            spriteColor = color;
            range = inputRange;
            position = startPosition;
            spriteRotation = inputRotation;
            life = startLife;
            isFlashlight = inputIsFlashlight;
            exists = true;
        }

        /// <summary>
        /// Arms or refreshes a light that its owner updates every frame; see the class summary for
        /// why life is 2.
        /// </summary>
        public void ReInit(Color color, float inputRange, Vector2 startPosition, float inputRotation, bool inputIsFlashlight)
        {
            ReInit(color, inputRange, startPosition, inputRotation, 2, inputIsFlashlight);
        }

        public void destroyObject()
        {
            exists = false;
        }

        /// <summary>
        /// Draws into the light map, which is game.lightEngineScale of the screen, so position and
        /// size are scaled by it. A flashlight is drawn from its position forward.
        /// </summary>
        public void Draw(ref SpriteBatch spriteBatch, GameTime gameTime)
        {
            float lightMapScale = game.lightEngineScale;
            Vector2 origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
            if (isFlashlight)
            {
                origin.Y = texture.Height;
            }

            spriteBatch.Draw(texture, position * lightMapScale, null, spriteColor, spriteRotation, origin, range / texture.Width * lightMapScale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// True when the enemy's position lies inside the drawn light: within range / 2 of its
        /// centre, which for a flashlight is range / 2 ahead of the position.
        /// </summary>
        public bool CheckCollision(EnemyOne creature)
        {
            Vector2 centre = position;
            if (isFlashlight)
            {
                centre = position + Helper.RotationToVector2(spriteRotation) * (range / 2);
            }
            return Vector2.Distance(centre, creature.position) < range / 2;
        }
        #endregion Public Methods
    }
}
