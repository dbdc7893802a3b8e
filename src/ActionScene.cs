/*
 * Runs the main play scene. The constructor builds every gameplay subsystem (lighting, map,
 * towers, projectiles, enemies, particles, menus, scoring, rounds and collisions), adds most of
 * them to the scene's components, and registers most of them as game services by type so other
 * code can look them up. ReInit prepares a new game: it resets those subsystems, turns on the
 * chosen players and allocates fresh lights. Each active Update cycles the background music,
 * decides game over from the game type, and fades a sun light and a dusk light using a counter
 * that initiateDusk and initiateDawn steer. While paused or over, only the menu, the game-over
 * screen and the text manager keep updating.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SolnoVo.Core;


namespace SolnoVo
{
    public class ActionScene : GameScene
    {
        /// <summary>
        /// Handles returned by the light engine. A value of -1 means no light has been allocated
        /// yet, and Initialize checks for that before adding one.
        /// </summary>
        protected int sunLightIndex = -1;
        protected int duskLightIndex = -1;
        protected int bunkerLightIndex = -1;

        private const float SunSize = 300f;
        protected Texture2D actionTexture;
        protected SpriteBatch spriteBatch;
        protected PlayerManager players;
        protected Bunker bunker;
        protected BulletManager bullets;
        protected BombManager bombs;
        protected LaserManager lasers;
        protected RocketManager rockets;
        protected EnemyOneManager enemies;
        protected SimpleRumblePad rumblePad;
        protected Score score;
        protected TextManager textManager;
        protected ErrorText errorText;
        protected BloodParticleSystem blood;
        protected BloodSplatterParticleSystem bloodSplatter;
        protected SmokeTrailParticleSystem smokeTrail;
        protected IceSmokeParticleSystem iceSmoke;
        protected SparkleParticleSystem sparkles;
        protected ExplosionParticleSystem explosion;
        protected ExplosionSmokeParticleSystem smoke;
        protected FlareSmokeParticleSystem flareSmoke;
        protected IcethrowerParticleSystem icethrower;
        protected CollisionManager collisionManager;
        protected LightEngine lightEngine;
        protected BarrierManager barriers;
        protected FlareManager flares;
        protected PowerupManager powerups;
        protected IceTowerManager iceTowers;
        protected RocketTowerManager rocketTowers;
        protected LaserTowerManager laserTowers;
        public Map map;
        protected PathFinderManager pathfinder;
        protected RoundManager roundManager;
        protected HealthbarManager healthbarManager;
        protected Ambience ambience;
        protected DistortManager distort;
        /// <summary>
        /// Dusk progress counter for updateBacklight. It moves by one per active update and stays
        /// between 0 (full daylight) and 6000 (full night).
        /// </summary>
        protected int count;
        /// <summary>
        /// Sets the direction of the dusk counter: true counts up toward night, false counts back
        /// down toward day.
        /// </summary>
        protected bool isDusk;
        protected InGameMenu inGameMenu;
        protected GameOverScreen gameOverScreen;
        protected Vector2 pausePosition;
        /// <summary>
        /// Only the width and height of these rectangles are used here, to center pausePosition and
        /// gameoverPosition on the screen.
        /// </summary>
        protected Rectangle pauseRect = new Rectangle(1, 120, 200, 44);
        protected Vector2 gameoverPosition;
        protected Rectangle gameoverRect = new Rectangle(1, 170, 350, 48);
        protected bool paused;
        protected bool gameOver;
        protected bool gameBeat;
        protected bool twoPlayers;
        /// <summary>
        /// Number of active updates to wait before the music logic looks at the player state again.
        /// </summary>
        protected int songCooldown;
        /// <summary>
        /// Set once the game-over song has started, so it is not restarted on every later update.
        /// ReInit clears it.
        /// </summary>
        protected bool deathSongQueued;
        protected Game1 game;
        /// <summary>
        /// Index into game.song of the last track started by the rotation. The value -1 makes the
        /// first increment pick track 0.
        /// </summary>
        public int currentSong = -1; //this variable tells us which song is currently playing
        protected bool songQueued = true; //if we run the update and a song isn't playing, we set this to true and queue up another

        /// <summary>
        /// Each subsystem is registered right after it is created, so anything built later can find
        /// the ones before it. The game's service container rejects a second registration of the
        /// same type, so only one of these scenes can be built per game.
        /// </summary>
        public ActionScene(Game curGame, ref SpriteBatch spriteBatch, ref Texture2D theTexture, ref Texture2D backgroundTexture, ref Texture2D marineTextureRed, ref Texture2D marineTextureBlue, ref Texture2D marineTextureGreen, ref Texture2D marineTextureYellow, ref Texture2D lightTexture, ref Texture2D menu_bg, ref Texture2D text_bgTexture, SpriteFont font, ref Effect ripple)
            : base(curGame)
        {
            game = (Game1)curGame;

            //create lightengine

            lightEngine = new LightEngine(game, ref lightTexture, 15);
            Components.Add(lightEngine);
            // The light engine is initialized at once, before Initialize or ReInit add the sun,
            // dusk and bunker lights to it.
            lightEngine.Initialize();

            base.Game.Services.AddService(typeof(LightEngine), lightEngine);

            //create map
            map = new Map(game, 32, 18, game.Width, game.Height);

            currentSong = -1;

            actionTexture = theTexture;

            // The SpriteBatch comes from the services, so the game must register one before it
            // builds this scene.
            this.spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            ambience = new Ambience(game);
            Components.Add(ambience);

            //create healthbar
            healthbarManager = new HealthbarManager(Game, ref actionTexture,60);
            Components.Add(healthbarManager);
            healthbarManager.Initialize();

            base.Game.Services.AddService(typeof(HealthbarManager), healthbarManager);

            // The bunker is not added to Components. Update calls its Update directly at the start
            // of every frame, so it also runs while paused or after game over.
            bunker = new Bunker(game, ref actionTexture);
            bunker.Initialize();

            base.Game.Services.AddService(typeof(Bunker), bunker);

            flares = new FlareManager(base.Game, ref actionTexture, 8);
            Components.Add(flares);

            //createservice
            base.Game.Services.AddService(typeof(FlareManager), flares);

            //create powerups
            powerups = new PowerupManager(base.Game, ref actionTexture, 10);
            Components.Add(powerups);

            //createservice
            base.Game.Services.AddService(typeof(PowerupManager), powerups);

            barriers = new BarrierManager(Game, ref actionTexture, 100);

            Components.Add(barriers);

            

            base.Game.Services.AddService(typeof(BarrierManager), barriers);

            iceTowers = new IceTowerManager(Game, ref actionTexture, 75);
            Components.Add(iceTowers);

            base.Game.Services.AddService(typeof(IceTowerManager), iceTowers);

            rocketTowers = new RocketTowerManager(Game, ref actionTexture, 75);
            Components.Add(rocketTowers);

            base.Game.Services.AddService(typeof(RocketTowerManager), rocketTowers);

            laserTowers = new LaserTowerManager(Game, ref actionTexture, 75);
            Components.Add(laserTowers);

            base.Game.Services.AddService(typeof(LaserTowerManager), laserTowers);

            bloodSplatter = new BloodSplatterParticleSystem(Game, 30, ref actionTexture); //blood spatter effect in action scene
            Components.Add(bloodSplatter);
            bloodSplatter.Initialize();

            base.Game.Services.AddService(typeof(BloodSplatterParticleSystem), bloodSplatter);

            bullets = new BulletManager(Game, ref actionTexture, 100);

            Components.Add(bullets);

            //createservice
            base.Game.Services.AddService(typeof(BulletManager), bullets);

            bombs = new BombManager(Game, ref actionTexture, 3);

            Components.Add(bombs);

            //createservice
            base.Game.Services.AddService(typeof(BombManager), bombs);

            distort = new DistortManager(Game, ref ripple, 10);
            Components.Add(distort);

            distort.Initialize();
  
            base.Game.Services.AddService(typeof(DistortManager), distort);


            lasers = new LaserManager(Game, ref actionTexture, 34);

            Components.Add(lasers);

            //createservice
            base.Game.Services.AddService(typeof(LaserManager), lasers);

            rockets = new RocketManager(Game, ref actionTexture, 100);

            Components.Add(rockets);

            //createservice
            base.Game.Services.AddService(typeof(RocketManager), rockets);


            smokeTrail = new SmokeTrailParticleSystem(Game, 100, ref actionTexture);
            Components.Add(smokeTrail);
            smokeTrail.Initialize();

            base.Game.Services.AddService(typeof(SmokeTrailParticleSystem), smokeTrail);

            // Player slots for all four pads are created here. ReInit later marks a slot as
            // existing only if the game has that player enabled.
            players = new PlayerManager(Game, ref actionTexture, ref marineTextureRed, ref marineTextureBlue, ref marineTextureGreen, ref marineTextureYellow, 4, font);

            Components.Add(players);

            //createservice
            base.Game.Services.AddService(typeof(PlayerManager), players);
            
            //add temporary players
            players.addPlayer(new Vector2(game.Width, game.Height), 0, PlayerIndex.One);
            players.addPlayer(new Vector2(game.Width, game.Height), 0, PlayerIndex.Two);
            players.addPlayer(new Vector2(game.Width, game.Height), 0, PlayerIndex.Three);
            players.addPlayer(new Vector2(game.Width, game.Height), 0, PlayerIndex.Four);

            // Unlike the other managers, the enemy manager takes its texture from the game's
            // KillaLiz1 field instead of the shared action texture.
            enemies = new EnemyOneManager(Game, ref game.KillaLiz1, 50);

            Components.Add(enemies);
            enemies.Initialize();

            base.Game.Services.AddService(typeof(EnemyOneManager), enemies);

            iceSmoke = new IceSmokeParticleSystem(Game, 100, ref actionTexture, ref spriteBatch);
            Components.Add(iceSmoke);
            iceSmoke.Initialize();

            base.Game.Services.AddService(typeof(IceSmokeParticleSystem), iceSmoke);


            smoke = new ExplosionSmokeParticleSystem(Game, 50, ref actionTexture);
            Components.Add(smoke);
            smoke.Initialize();

            base.Game.Services.AddService(typeof(ExplosionSmokeParticleSystem), smoke);

            flareSmoke = new FlareSmokeParticleSystem(Game, 50, ref actionTexture);
            Components.Add(flareSmoke);
            flareSmoke.Initialize();

            base.Game.Services.AddService(typeof(FlareSmokeParticleSystem), flareSmoke);

            explosion = new ExplosionParticleSystem(Game, 50, ref actionTexture, ref spriteBatch);
            Components.Add(explosion);
            explosion.Initialize();

            base.Game.Services.AddService(typeof(ExplosionParticleSystem), explosion);

            sparkles = new SparkleParticleSystem(Game, 10, ref actionTexture, ref spriteBatch);
            Components.Add(sparkles);
            sparkles.Initialize();

            base.Game.Services.AddService(typeof(SparkleParticleSystem), sparkles);

            icethrower = new IcethrowerParticleSystem(Game, 100, ref actionTexture, ref spriteBatch);
            Components.Add(icethrower);
            icethrower.Initialize();

            base.Game.Services.AddService(typeof(IcethrowerParticleSystem), icethrower);

            //----------------

            pathfinder = new PathFinderManager(game, ref map);

            Components.Add(pathfinder);

            //createservice
            base.Game.Services.AddService(typeof(PathFinderManager), pathfinder);

            blood = new BloodParticleSystem(Game, 30, ref actionTexture);
            Components.Add(blood);
            blood.Initialize();

            base.Game.Services.AddService(typeof(BloodParticleSystem), blood);

            inGameMenu = new InGameMenu(Game, font, font, text_bgTexture);

            Components.Add(inGameMenu);
            inGameMenu.Initialize();

            base.Game.Services.AddService(typeof(InGameMenu), inGameMenu);

            gameOverScreen = new GameOverScreen(Game, font, font, text_bgTexture);

            Components.Add(gameOverScreen);
            gameOverScreen.Initialize();

            //createservice
            base.Game.Services.AddService(typeof(GameOverScreen), gameOverScreen);

            //create text system
            textManager = new TextManager(game, ref text_bgTexture, font,1);
            Components.Add(textManager);
            //createservice
            base.Game.Services.AddService(typeof(TextManager), textManager);

            //create error text system
            errorText = new ErrorText(game, ref text_bgTexture, font, new Vector2(game.Width / 2, 175));
            Components.Add(errorText);
            //createservice
            base.Game.Services.AddService(typeof(ErrorText), errorText);

            score = new Score(game, ref actionTexture, font, Color.White);
            Components.Add(score);
            base.Game.Services.AddService(typeof(Score), score);

            roundManager = new RoundManager(Game, ref actionTexture,font);
            Components.Add(roundManager);
            roundManager.Initialize();

            //createservice
            base.Game.Services.AddService(typeof(RoundManager), roundManager);

            // The rumble pad, collision manager, ambience and map are kept only as fields and are
            // never registered as services.
            rumblePad = new SimpleRumblePad(game);
            Components.Add(rumblePad);

            collisionManager = new CollisionManager(Game);

            Components.Add(collisionManager);
            collisionManager.Initialize();

            // Setting GameOver through the property also hides and disables the game-over screen.
            GameOver = false;
            GameBeat = false;
            
        }

        /// <summary>
        /// Resets the scene for a new game and puts the day/night state back to full day (count 0,
        /// not dusk, nightfall off).
        /// </summary>
        public void ReInit()
        {
            game.nightfallEnabled = false;
            isDusk = false;
            count = 0;

            // Bullets and lasers are initialized again as well as reset.
            bullets.Initialize();
            lasers.Initialize();
            roundManager.Reset();
            players.Reset();
            bunker.Reset();
            bullets.Reset();
            lasers.Reset();
            enemies.Reset();
            // The light engine is reset here, and the sun, dusk and bunker handles are assigned
            // again further down. The indices saved from earlier lights are not used again.
            lightEngine.Reset();
            rockets.Reset();
            iceTowers.Reset();
            laserTowers.Reset();
            barriers.Reset();
            rocketTowers.Reset();
            blood.Reset();
            bloodSplatter.Reset();
            explosion.Reset();
            icethrower.Reset();
            flareSmoke.Reset();
            smoke.Reset();
            smokeTrail.Reset();

            map.clearTiles();

            healthbarManager.Reset();
            flares.Reset();
            iceSmoke.Reset();

            distort.Reset();

            currentSong = -1;

            game.nightfallEnabled = false;
            powerups.Reset();
            textManager.Reset();
            // The error text is destroyed, not reset, so no message from the last game stays on
            // screen.
            errorText.destroyObject();


            GameOver = false;
            paused = false;

            deathSongQueued = false;


            currentSong = -1;
            songQueued = true;
            songCooldown = 0;

            // These checks only set exists to true for enabled players. Slots for disabled players
            // keep whatever state players.Reset left.
            if (game.player1Enabled)
            {
                players.GetPlayer(PlayerIndex.One).exists = true;
            }

            if (game.player2Enabled)
            {
                players.GetPlayer(PlayerIndex.Two).exists = true;
            }

            if (game.player3Enabled)
            {
                players.GetPlayer(PlayerIndex.Three).exists = true;
            }

            if (game.player4Enabled)
            {
                players.GetPlayer(PlayerIndex.Four).exists = true;
            }

            // The sun and dusk lights are added at the screen center on every call. The bunker
            // light is added only in Defense games, so in other modes bunkerLightIndex keeps its
            // old value.
            sunLightIndex = lightEngine.addNewLight(Color.White, 5000, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            duskLightIndex = lightEngine.addNewLight(Color.White, 1000, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            if (game.gameType == (int)GameType.Defense)
            {
                bunkerLightIndex = lightEngine.addNewLight(Color.White, 150, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            }

            paused = false;
            // Centers the pause and game-over boxes. For example, on a screen 1280 pixels wide,
            // pause X = (1280 - 200) / 2 = 540.
            pausePosition.X = (game.Width - pauseRect.Width) / 2;
            pausePosition.Y = (game.Height - pauseRect.Height) / 2;
            GameOver = false;
            GameBeat = false;
            gameoverPosition.X = (game.Width - gameoverRect.Width) / 2;
            gameoverPosition.Y = (game.Height - gameoverRect.Height) / 2;

            // Applies the game's music volume setting at the start of each new game.
            MediaPlayer.Volume = game.musicVolume;

        }

        /// <summary>
        /// Turns off repeat so that a finished track reaches the Stopped state, which Update waits
        /// for before it starts the next one. A light is added only where its handle is still -1,
        /// so lights that already exist are not added twice. Unlike ReInit, this adds the bunker
        /// light in every game type.
        /// </summary>
        public override void Initialize()
        {
            MediaPlayer.IsRepeating = false;
            base.Initialize();

            game.nightfallEnabled = false;

            if (sunLightIndex == -1)
            {
                sunLightIndex = lightEngine.addNewLight(Color.White, 50000, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            }

            if (duskLightIndex == -1)
            {
                duskLightIndex = lightEngine.addNewLight(Color.White, 1000, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            }

            if (bunkerLightIndex == -1)
            {
                bunkerLightIndex = lightEngine.addNewLight(Color.White, 100, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            }

        }

        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Stops rumble on all four pads and resets the ambience, so neither goes on after the
        /// scene is hidden.
        /// </summary>
        public override void Hide()
        {
            rumblePad.Stop(PlayerIndex.One);
            rumblePad.Stop(PlayerIndex.Two);
            rumblePad.Stop(PlayerIndex.Three);
            rumblePad.Stop(PlayerIndex.Four);
            ambience.Reset();
            base.Hide();
        }

        /// <summary>
        /// The setter keeps the game-over screen's visibility and enabled state in step with the
        /// flag. In Defense and Survival modes, Update assigns it on every active frame, so the
        /// screen is hidden again whenever the end condition is false.
        /// </summary>
        public bool GameOver { get { return gameOver; } set { 
            gameOver = value;
            if (gameOver)
            {
                gameOverScreen.Visible = true;
                gameOverScreen.Enabled = true;
            }
            else
            {
                gameOverScreen.Visible = false;
                gameOverScreen.Enabled = false;
            }
        
        } }

        /// <summary>
        /// GameBeat only stops Update from playing the game-over song. It does not show or hide
        /// anything.
        /// </summary>
        public bool GameBeat { get { return gameBeat; } set { 
            gameBeat = value;
        } }

        /// <summary>
        /// Pausing shows the in-game menu and pauses the music and ambience. Unpausing resumes the
        /// music only if it is in the Paused state, so a stopped track is left for the rotation in
        /// Update to replace.
        /// </summary>
        public bool Paused
        {
            get { return paused; }
            set
            {
                paused = value;
                if (paused)
                {
                    inGameMenu.menu.Visible = true;
                    inGameMenu.menu.Enabled = true;
                    MediaPlayer.Pause();
                    ambience.pauseAllAmbience();
                }
                else
                {
                    inGameMenu.menu.Visible = false;
                    inGameMenu.menu.Enabled = false;
                    if (MediaPlayer.State == MediaState.Paused)
                    {
                        MediaPlayer.Resume();
                    }
                    ambience.resumeAllAmbience();
                }
            }
        }

        /// <summary>
        /// The bunker is updated first on every call, whatever the pause or game-over state.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            ((Bunker)Game.Services.GetService(typeof(Bunker))).Update(gameTime);

            // Plays game-over song 9 once per game, unless the game was beaten.
            if (GameOver && !deathSongQueued && !GameBeat)
            {

                MediaPlayer.Play(game.song[9]);
                deathSongQueued = true;
            }
            // Music rotation, end-of-game checks, lighting and the base update all run only during
            // active play.
            if (!Paused && !GameOver)
            {
                
                

                // The cooldown counts update calls, so the music is checked again once it reaches
                // 0.
                if (songCooldown > 0)
                {
                    songCooldown--;
                }


                //iterate through songs
                if (songCooldown == 0)
                {
                    // A new track starts only when songQueued is true and the player has stopped.
                    // songQueued becomes true only after the current track has been seen Playing,
                    // so the next track starts after the current one ends. When no track is
                    // started, the check waits another 30 updates.
                    if (songQueued == true && MediaPlayer.State == MediaState.Stopped)
                    {

                        // Tracks 0 to 8 play in order and then wrap. From 8, the increment gives
                        // 9, which is set back to 0, so track 9 is only played as the game-over
                        // song.
                        currentSong++;

                        //if we've gone through all the songs, reset back to the first
                        if (currentSong > 8)
                        {
                            currentSong = 0;
                        }

                        MediaPlayer.Play(game.song[currentSong]);

                        //don't let it switch again for a little bit
                        songCooldown = 600;

                        songQueued = false; //stop queueing songs
                    }
                    else
                    {
                        //let latest song play before loading new one
                        songCooldown = 30;
                    }

                    //while a song is playing, queue the next one
                    if (MediaPlayer.State == MediaState.Playing)
                    {
                        songQueued = true;
                    }
                }



                // The end rule depends on the game type. Defense ends when the bunker's life is 0
                // or below. Survival ends only when none of the four player slots exist. Other
                // types leave GameOver unchanged here.
                if (game.gameType == (int)GameType.Defense)
                {
                    GameOver = ((Bunker)Game.Services.GetService(typeof(Bunker))).life <= 0;
                }
                if (game.gameType == (int)GameType.Survival)
                {
                    GameOver = (!players.GetPlayer(PlayerIndex.One).exists && !players.GetPlayer(PlayerIndex.Two).exists && !players.GetPlayer( PlayerIndex.Three).exists && !players.GetPlayer( PlayerIndex.Four).exists);
                }

                // Rumble is stopped as soon as the game ends, because this branch no longer runs
                // on the frames after that.
                if (GameOver == true) {
                    rumblePad.Stop(PlayerIndex.One);
                    rumblePad.Stop(PlayerIndex.Two);
                    rumblePad.Stop(PlayerIndex.Three);
                    rumblePad.Stop(PlayerIndex.Four);
                }

                // The lighting is updated only here, so the dusk fade stands still while the game
                // is paused or over.
                updateBacklight();

                base.Update(gameTime);
            }
            else
            {
                // While paused or over, only these three components are updated, so the menus and
                // messages still respond.
                inGameMenu.Update(gameTime);
                gameOverScreen.Update(gameTime);
                textManager.Update(gameTime);
            }
        }



        /// <summary>
        /// Starts the counter climbing toward night and turns on nightfall. The lights then fade
        /// step by step in updateBacklight.
        /// </summary>
        public void initiateDusk()
        {
            ambience.initiateDusk();
            game.nightfallEnabled = true;
            isDusk = true;
        }


        /// <summary>
        /// Leaves nightfallEnabled on. updateBacklight turns it off only when the counter has run
        /// back down to 0.
        /// </summary>
        public void initiateDawn()
        {
            ambience.initiateDawn();
            game.nightfallEnabled = true;
            isDusk = false;
        }

        /// <summary>
        /// Turns the dusk counter into brightness levels for the sun and dusk lights, with both
        /// kept at 0.1 or above, and pushes them to the light engine.
        /// </summary>
        private void updateBacklight()
        {
            float minLight = .1f;
            float sunLight, duskLight;
            if (!isDusk)
            {
                // Outside dusk, the counter runs down to 0, and only then is nightfall turned off.
                if (count > 0)
                {
                    count--;
                }
                else
                {
                    game.nightfallEnabled = false;
                }
            }
            else
            {
                // During dusk, the counter climbs and stops at 6000.
                if (count < 6000)
                {
                    count++;
                }
            }

            // The sun fades over the first 3000 steps: count 0 gives 1.0, 1500 gives 0.5, and from
            // 2700 on it stays at the 0.1 floor.
            sunLight = 1f - (float)count/3000;
            

            if (sunLight < minLight)
            {
                sunLight = minLight;
            }
            // Over the first half, the dusk light mirrors the sun. Count 1500 gives 0.5 and 2700
            // gives 0.9, while count 0 gives 0, which is raised to 0.1.
            duskLight = 1f - sunLight;
            if (duskLight < minLight)
            {
                duskLight = minLight;
            }
            // Past 3000, the dusk light fades again. Count 4500 gives 0.5, and 6000 gives 0,
            // raised to 0.1, so at full night both lights sit at 0.1.
            if (count > 3000)
            {
                duskLight = 1f - (float)(count-3000) / 3000;
                if (duskLight < minLight)
                {
                    duskLight = minLight;
                }
            }
            Color suncolor = Color.White;
            // Scales white by the factor on each channel. The byte cast truncates, so 255 × 0.5 =
            // 127.5 becomes 127.
            Color sunTranscolor = new Color((byte)(suncolor.R * sunLight),(byte)(suncolor.G * sunLight),(byte)(suncolor.B * sunLight));
            Color duskcolor = Color.White;
            Color duskTranscolor = new Color((byte)(duskcolor.R * duskLight), (byte)(duskcolor.G * duskLight), (byte)(duskcolor.B * duskLight));

            // Both lights stay at the screen center. Only their colors change from frame to frame;
            // the sun is set to radius 50000 and the dusk light to 1000.
            lightEngine.updateLight(sunLightIndex, sunTranscolor, 50000, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            lightEngine.updateLight(duskLightIndex, duskTranscolor, 1000, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            if (game.gameType == (int)GameType.Defense)
            {
                // In Defense games, the bunker light stays full white with radius 100 whatever the
                // time of day.
                lightEngine.updateLight(bunkerLightIndex, Color.White, 100, new Vector2((float)game.Width / 2, (float)game.Height / 2));
            }
        }

        

        /// <summary>
        /// Draws shadows of players, projectiles, pickups and structures.
        /// </summary>
        public void DrawShadow()
        {
            players.DrawShadow();
            bullets.DrawShadow();
            flares.DrawShadow();
            powerups.DrawShadow();

            barriers.DrawShadow();
            iceTowers.DrawShadow();
            rocketTowers.DrawShadow();
            laserTowers.DrawShadow();

            rockets.DrawShadow();

        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

    }
}
