/*
 * Runs the whole game loop. The constructor sets up the graphics device, the bloom component and
 * the gamer-services component. LoadContent loads the sounds, songs, textures and fonts and builds
 * the menu and action scenes. Each fixed-step Update then sends the current input to whichever
 * scene activeScene points at. Scene changes go through ShowScene, which shares the
 * switchSceneDelay counter with Update, and the flags enterActionNext and gameInProgress decide
 * where a confirm or back press leads. Players, enemies, towers and particle systems are fetched
 * from Services by type whenever they are updated or drawn, and Draw takes a light-mapped path
 * only while a game is running and not over.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SolnoVo.Core;

namespace SolnoVo
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor, where the back-buffer size, multisampling and vertical sync
        /// are chosen. The device it owns exists only from LoadContent on, which is why everything
        /// that needs the device is built there.
        /// </summary>
        readonly GraphicsDeviceManager graphics;
        /// <summary>
        /// Built in LoadContent and registered as a service. Every Begin/End pair in the drawing
        /// methods below uses this one batch, and the same object is handed by ref to ActionScene,
        /// so only one Begin may be open on it at a time.
        /// </summary>
        SpriteBatch spriteBatch;

        //texture declarations
        protected Texture2D choosePlayerBackgroundTexture;
        /// <summary>
        /// Menu textures, loaded in LoadContent and passed by ref into the scene constructors
        /// there.
        /// </summary>
        protected Texture2D choosePlayerSelectedTexture;
        protected Texture2D helpBackgroundTexture;
        protected Texture2D helpForegroundTexture;
        protected Texture2D helpForegroundTexture2;
        protected Texture2D startBackgroundTexture;

        /// <summary>
        /// Sprite sheet that DrawSlowPower and DrawMapDebug cut sub-rectangles from; it is also
        /// passed to ActionScene by ref.
        /// </summary>
        protected Texture2D actionElementsTexture;
        protected Texture2D actionBackgroundTexture;
        protected Texture2D menu_bgTexture;
        protected Texture2D menu_bg_lightTexture;
        protected Texture2D text_bgTexture;

        /// <summary>
        /// Player textures, one per colour, loaded in LoadContent and handed to ActionScene by ref.
        /// </summary>
        protected Texture2D marineTextureRed;
        protected Texture2D marineTextureBlue;
        protected Texture2D marineTextureYellow;
        protected Texture2D marineTextureGreen;
        /// <summary>
        /// Public so code holding the Game1 instance can read them. They are filled in LoadContent
        /// and stay null before it runs.
        /// </summary>
        public Texture2D KillaLiz1;
        public Texture2D KillaLiz2;
        public Texture2D KillaLiz3;
        public Texture2D KillaLiz4;
        public Texture2D KillaLiz5;
        public Texture2D KillaLiz6;
        public Texture2D BossLiz1;
        public Texture2D BossLiz2;
        public Texture2D BossLiz3;
        public Texture2D BossLiz4;
        public Texture2D BossLiz5;
        public Texture2D BossLiz6;

        //scene declarations
        public HelpScene helpScene;
        public CreditsScene creditsScene;
        public BuyScene buyScene;
        public StoryScene storyScene;
        public ChoosePlayersScene choosePlayersScene;
        public SkillLevelScene skillLevelScene;

        public StartScene startScene;
        public ActionScene actionScene;

        /// <summary>
        /// The scene currently shown. HandleScenesInput and DrawHUD compare it by reference against
        /// each scene field to pick their branch. After LoadContent, ShowScene is the only place in
        /// this class that changes it.
        /// </summary>
        public GameScene activeScene;

        /// <summary>
        /// Set true when the start menu picks a game mode and false when it opens help or credits.
        /// The help, skill-level and story branches read it together with gameInProgress to decide
        /// whether a confirm press leads on towards a new game or back to the start menu.
        /// </summary>
        protected bool enterActionNext = false;
        /// <summary>
        /// Forced false every frame the start scene is active and true every frame the action scene
        /// is active. It stays true while the player visits help or the skill screen from a running
        /// game, and that is how those screens know to return to actionScene instead of the start
        /// menu.
        /// </summary>
        public bool gameInProgress = false;
        /// <summary>
        /// Frames left before ShowScene accepts another switch. ShowScene sets it to 20 and Update
        /// lowers it by one each frame, so at the fixed 60 frames a second a second switch can
        /// follow the first after about a third of a second.
        /// </summary>
        int switchSceneDelay = 0;

        SpriteFont smallFont;
        SpriteFont largeFont;
        SpriteFont scoreFont;

        /// <summary>
        /// Input read in the current frame. HandleScenesInput copies these into the old fields
        /// before polling again, and the Check methods compare the two sets so they react to a
        /// change of state rather than to a key or button that is held.
        /// </summary>
        protected KeyboardState keyboardState;
        protected GamePadState gamepadState1;
        protected GamePadState gamepadState2;
        protected GamePadState gamepadState3;
        protected GamePadState gamepadState4;

        protected KeyboardState oldKeyboardState;
        protected GamePadState oldGamePadState1;
        protected GamePadState oldGamePadState2;
        protected GamePadState oldGamePadState3;
        protected GamePadState oldGamePadState4;

        // Sound Effect Info
        public SoundEffectContainer[] soundEngine = new SoundEffectContainer[34];
        /// <summary>
        /// Each array is a bank of sound slots whose index is fixed by the load order in
        /// LoadContent, so any code that plays a sound by index depends on that order staying the
        /// same.
        /// </summary>
        public SoundEffectContainer[] soundMetalHits = new SoundEffectContainer[4];
        public SoundEffectContainer[] soundUI = new SoundEffectContainer[12];
        public SoundEffectContainer[] soundAmbience = new SoundEffectContainer[22];
        /// <summary>
        /// The two sources for the looping sounds; soundLoopInstance wraps one instance made from
        /// each.
        /// </summary>
        SoundEffect[] soundLoopBase = new SoundEffect[2];
        public SoundInstanceContainer[] soundLoopInstance = new SoundInstanceContainer[2];
        /// <summary>
        /// Twelve background tracks filled by LoadContent. This class only ever stops MediaPlayer
        /// and never chooses a song itself.
        /// </summary>
        public Song[] song = new Song[12];
        /// <summary>
        /// Both default to 1. soundVolume is the volume argument this class passes to
        /// SoundHelper.PlaySound for menu clicks.
        /// </summary>
        public float soundVolume = 1f;
        public float musicVolume = 1f;
        /// <summary>
        /// Stored as an int cast from GameType. The start menu overwrites it each time a mode is
        /// picked, before the player-selection screen opens.
        /// </summary>
        public int gameType = (int)GameType.Survival; // Default to Survival Mod

        /// <summary>
        /// Ring buffer of the last 30 per-frame rates. Draw fills it only while calculateFPS is
        /// true, and fps holds the integer mean of its slots.
        /// </summary>
        protected int[] fpsHistory = new int[30];
        public bool calculateFPS = false;
        public int fps = 0;
        protected int fpsCounter = 0;

        /// <summary>
        /// Read by HandleActionInput, which watches a pad for disconnection only while the matching
        /// flag is true.
        /// </summary>
        public bool player1Enabled = false, player2Enabled = false, player3Enabled = false, player4Enabled = false;

        /// <summary>
        /// Loaded in LoadContent and passed by ref into ActionScene.
        /// </summary>
        public Effect ripple;
        
        RenderTarget2D ResizedRenderTarget;
        Texture2D ResizedTexture;

        /// <summary>
        /// Added to Components in the constructor. Update reapplies its settings every frame, and
        /// DrawHUD calls DrawBloom on it directly.
        /// </summary>
        private BloomComponent bloom;
        /// <summary>
        /// Index into BloomSettings.PresetSettings. Update reads it every frame, so a new value
        /// takes effect on the next Update and must stay inside that array.
        /// </summary>
        private int bloomSettingsIndex = 0;
        /// <summary>
        /// -1 when no message is due; otherwise the 1-based pad number that DrawHUD names in its
        /// disconnection message.
        /// </summary>
        private int controllerDisconnected = -1;

        public int skillLevel = 1;

        /// <summary>
        /// Sets up what must exist before the graphics device is created: the graphics manager and
        /// its preferences, the gamer-services and bloom components, and the first input snapshot.
        /// Old and current input are read at the same moment, so the first HandleScenesInput sees
        /// no press or release edges.
        /// </summary>
        public Game1()
        {
            IsFixedTimeStep = true;//ensures update and draw run at constant 60 fps
            // Guide.ShowMarketplace and Guide.IsVisible, used further down, rely on the
            // gamer-services component being part of the game.
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            graphics = new GraphicsDeviceManager(this);
            // With vertical sync off, frame pacing comes from the fixed time step set above rather
            // than from waiting for the display refresh.
            graphics.SynchronizeWithVerticalRetrace = false;
            Content.RootDirectory = "Content";
            // Old and current states start equal, so nothing counts as newly pressed or released
            // on the first frame.
            oldKeyboardState = Keyboard.GetState();
            oldGamePadState1 = GamePad.GetState(PlayerIndex.One);
            oldGamePadState2 = GamePad.GetState(PlayerIndex.Two);
            oldGamePadState3 = GamePad.GetState(PlayerIndex.Three);
            oldGamePadState4 = GamePad.GetState(PlayerIndex.Four);

            keyboardState = Keyboard.GetState();
            gamepadState1 = GamePad.GetState(PlayerIndex.One);
            gamepadState2 = GamePad.GetState(PlayerIndex.Two);
            gamepadState3 = GamePad.GetState(PlayerIndex.Three);
            gamepadState4 = GamePad.GetState(PlayerIndex.Four);

            // Registers the game under its own type, so any component can look it up through
            // Services.
            this.Services.AddService(typeof(Game1), this);
            
            // Width and Height are field initializers further down. C# runs field initializers
            // before the constructor body, so they already hold 1280 and 720 here.
            graphics.PreferredBackBufferWidth = Width;  //drawing surface width
            graphics.PreferredBackBufferHeight = Height;  //drawing surface height
            graphics.PreferMultiSampling = true;
            // MonoGame asks for 32 samples, which GL drivers refuse; 4 is what they offer.
            graphics.PreparingDeviceSettings += (s, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
            
            // Created here rather than in LoadContent, so it already exists when Update first
            // assigns its Settings.
            bloom = new BloomComponent(this);
            this.Components.Add(bloom);
        }

        /// <summary>
        /// Logical screen size. It sets the back buffer and is also used to centre the ground, the
        /// HUD messages and the slow-power icon, so changing it moves all of them together.
        /// </summary>
        public int Width = 1280;
        public int Height = 720;
        /// <summary>
        /// The light map is created once in LoadContent from this value, while MultiplyWithLightmap
        /// reads it on every draw. A change made after LoadContent would therefore scale the
        /// existing map by the wrong factor.
        /// </summary>
        public float lightEngineScale = 0.125f;

        /// <summary>
        /// Created once in LoadContent. DrawLightmap renders into it and MultiplyWithLightmap draws
        /// it back scaled up over the scene.
        /// </summary>
        RenderTarget2D lightMap;
        Texture2D lightTexture;

        protected SolnoVo.Core.ImageComponent background;

        public bool nightfallEnabled = false;
        /// <summary>
        /// Recomputed every Update by checkSomeoneBuilding from the four players' buildMode flags.
        /// </summary>
        public bool someoneBuilding = false;

        /// <summary>
        /// isSlowPower stays on while slowCooldown, counted in frames, is above zero. setSlowPower
        /// adds time and updatePower counts it down.
        /// </summary>
        public bool isSlowPower = false;
        protected int slowCooldown = 0;

        /// <summary>
        /// Frames during which HandleActionInput neither pauses the game nor checks for lost
        /// controllers. Update lowers it by one each frame.
        /// </summary>
        public int pauseDelay = 0;
        /// <summary>
        /// Marks a pause that HandleActionInput made because the system Guide opened, so that only
        /// that pause is lifted automatically when the Guide closes.
        /// </summary>
        bool pausedForGuide = false;

        /// <summary>
        /// The order here matters. Each sound container is allocated before its sound is assigned,
        /// and spriteBatch is created and registered before the scenes. The fonts and textures a
        /// scene takes are loaded before that scene is built, and startScene is shown and made
        /// active before any Update can call ShowScene, which hides activeScene. Each scene is
        /// added to Components right after it is built.
        /// </summary>
        protected override void LoadContent()
        {
            ripple = Content.Load<Effect>("ripple");

            // Array elements start as null, so the containers must exist before the lines below
            // set their sound.
            for(int i = 0; i < soundEngine.Length; i++){
                soundEngine[i] = new SoundEffectContainer(10);
            }
            for (int i = 0; i < soundMetalHits.Length; i++) {
                soundMetalHits[i] = new SoundEffectContainer(10);
            }
            for (int i = 0; i < soundUI.Length; i++) {
                soundUI[i] = new SoundEffectContainer(10);
            }
            for (int i = 0; i < soundAmbience.Length; i++) {
                soundAmbience[i] = new SoundEffectContainer(10);
            }

            // Slots are addressed by index; this class itself plays soundUI[0], soundUI[3] and
            // soundUI[10] and tunes soundEngine[25]. Reordering these lines changes which sound
            // each index plays.
            soundEngine[0].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_21");
            soundEngine[1].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_22");
            soundEngine[2].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_23");
            soundEngine[3].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_24");
            soundEngine[4].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_25");
            soundEngine[5].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_26");
            soundEngine[6].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_27");
            soundEngine[7].sound = Content.Load<SoundEffect>("Audio\\Whoosh\\med_whoosh_02");
            soundEngine[8].sound = Content.Load<SoundEffect>("Audio\\Footsteps\\Dirt\\fs_general_dirt_01");
            soundEngine[9].sound = Content.Load<SoundEffect>("Audio\\Footsteps\\Dirt\\fs_general_dirt_02");
            soundEngine[10].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Explo1");
            soundEngine[11].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Explo2");
            soundEngine[12].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Explo3");
            soundEngine[13].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Explo4");
            soundEngine[15].sound = Content.Load<SoundEffect>("Audio\\Whoosh\\SQUISH11");
            soundEngine[16].sound = Content.Load<SoundEffect>("Audio\\Whoosh\\squishy2");
            soundEngine[17].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Crumple");
            soundEngine[18].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss3");
            soundEngine[19].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss4");
            soundEngine[20].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss5");
            soundEngine[21].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss6");
            soundEngine[22].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss7");
            soundEngine[23].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss8");
            soundEngine[24].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Hiss9");
            soundEngine[25].sound = Content.Load<SoundEffect>("Audio\\Explosions\\laser");
            soundEngine[26].sound = Content.Load<SoundEffect>("Audio\\Explosions\\LaserBomb");
            soundEngine[27].sound = Content.Load<SoundEffect>("Audio\\Explosions\\BlasterShort");
            soundEngine[28].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Nano_Blade_1");
            soundEngine[29].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Nano_Blade_2");
            soundEngine[30].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Nano_Blade_3");
            soundEngine[31].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Nano_Blade_4");
            soundEngine[32].sound = Content.Load<SoundEffect>("Audio\\Explosions\\Nano_Blade_5");
            soundEngine[33].sound = Content.Load<SoundEffect>("Audio\\Explosions\\spark");

            soundMetalHits[0].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_05");
            soundMetalHits[1].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_06");
            soundMetalHits[2].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_07");
            soundMetalHits[3].sound = Content.Load<SoundEffect>("Audio\\Body_Hits\\Body_Hit_08");

            soundUI[0].sound = Content.Load<SoundEffect>("Audio\\UI\\ErrorUI\\UIerror4");
            soundUI[1].sound = Content.Load<SoundEffect>("Audio\\UI\\ErrorUI\\UIerror5");
            soundUI[2].sound = Content.Load<SoundEffect>("Audio\\UI\\GenericButtonClicks\\UI_Clicks15");
            soundUI[3].sound = Content.Load<SoundEffect>("Audio\\UI\\MiscUI\\UI_Misc07");
            soundUI[4].sound = Content.Load<SoundEffect>("Audio\\UI\\MiscUI\\UI_Misc17");
            soundUI[5].sound = Content.Load<SoundEffect>("Audio\\UI\\ErrorUI\\UIerror1");
            soundUI[6].sound = Content.Load<SoundEffect>("Audio\\UI\\ErrorUI\\siren1");
            soundUI[7].sound = Content.Load<SoundEffect>("Audio\\UI\\GenericButtonClicks\\UI_Clicks12");
            soundUI[8].sound = Content.Load<SoundEffect>("Audio\\UI\\MiscUI\\Powerup");
            soundUI[9].sound = Content.Load<SoundEffect>("Audio\\UI\\MiscUI\\SlowDown");
            soundUI[10].sound = Content.Load<SoundEffect>("Audio\\UI\\MiscUI\\SpeedUp");
            soundUI[11].sound = Content.Load<SoundEffect>("Audio\\UI\\ErrorUI\\UIerror2");

            soundAmbience[0].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientWindOneShot_01");
            soundAmbience[1].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientWindOneShot_02");
            soundAmbience[2].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientWindOneShot_03");
            soundAmbience[3].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientWindOneShot_04");
            soundAmbience[4].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientWindOneShot_05");
            soundAmbience[5].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_02");
            soundAmbience[6].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_04");
            soundAmbience[7].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_05");
            soundAmbience[8].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_06");
            soundAmbience[9].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_07");
            soundAmbience[10].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_08");
            soundAmbience[11].sound = Content.Load<SoundEffect>("Audio\\Ambience\\AfternoonAmbientBirdOneShot_10");
            soundAmbience[12].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_01");
            soundAmbience[13].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_02");
            soundAmbience[14].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_03");
            soundAmbience[15].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_04");
            soundAmbience[16].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_05");
            soundAmbience[17].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_06");
            soundAmbience[18].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_07");
            soundAmbience[19].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_08");
            soundAmbience[20].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_09");
            soundAmbience[21].sound = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbientCreatureOneShot_10");
            

            // The source effects are kept in a field next to the looping instances made from them
            // below.
            soundLoopBase[0] = Content.Load<SoundEffect>("Audio\\Ambience\\NightAmbienceSimple_02");
            soundLoopBase[1] = Content.Load<SoundEffect>("Audio\\Explosions\\BLASTERS");

            soundLoopInstance[0] = new SoundInstanceContainer(0);
            soundLoopInstance[1] = new SoundInstanceContainer(0);

            // Each instance is set to loop, so once it is played it repeats until stopped. This
            // method only prepares the instances and does not start them.
            soundLoopInstance[0].sound = soundLoopBase[0].CreateInstance();
            soundLoopInstance[1].sound = soundLoopBase[1].CreateInstance();

            soundLoopInstance[0].sound.IsLooped = true;
            soundLoopInstance[1].sound.IsLooped = true;

            //Background Tracks
            song[0] = Content.Load<Song>("Audio\\Music\\StoneworldBattle");
            song[1] = Content.Load<Song>("Audio\\Music\\In a Heartbeat");
            song[2] = Content.Load<Song>("Audio\\Music\\Rising Game");
            song[3] = Content.Load<Song>("Audio\\Music\\Impact Intermezzo");
            song[4] = Content.Load<Song>("Audio\\Music\\Noise Attack");
            song[5] = Content.Load<Song>("Audio\\Music\\Feral Chase");
            song[6] = Content.Load<Song>("Audio\\Music\\What You Want ver 2");
            song[7] = Content.Load<Song>("Audio\\Music\\Neo Western");
            song[8] = Content.Load<Song>("Audio\\Music\\Track 2");
            song[9] = Content.Load<Song>("Audio\\Music\\Final Count");
            song[10] = Content.Load<Song>("Audio\\Music\\Impact Prelude");
            song[11] = Content.Load<Song>("Audio\\Music\\HeavyInterlude");

            // Only index 25 gets its defaultCooldown changed here; every other container keeps the
            // value it was given when it was constructed.
            soundEngine[25].defaultCooldown = 5;//laser

            // Registered before any scene is built, so a scene constructor that looks up
            // SpriteBatch in Services finds it.
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            this.Services.AddService(typeof(SpriteBatch), spriteBatch);

            choosePlayerBackgroundTexture = Content.Load<Texture2D>("ChoosePlayerBackground");
            choosePlayerSelectedTexture = Content.Load<Texture2D>("ChoosePlayerSelected");

            helpBackgroundTexture = Content.Load<Texture2D>("helpbackground");
            helpForegroundTexture = Content.Load<Texture2D>("helpForeground");
            helpForegroundTexture2 = Content.Load<Texture2D>("helpForeground2");
            menu_bgTexture = Content.Load<Texture2D>("menu-bg");
            menu_bg_lightTexture = Content.Load<Texture2D>("menu-bg-light");

            // The textures are passed by ref, so the scene receives the texture objects loaded
            // just above.
            helpScene = new HelpScene(this, ref helpBackgroundTexture, ref helpForegroundTexture, ref helpForegroundTexture2);
            Components.Add(helpScene);

            smallFont = Content.Load<SpriteFont>("menuSmall");
            largeFont = Content.Load<SpriteFont>("menuLarge");
            creditsScene = new CreditsScene(this, ref helpBackgroundTexture, ref menu_bgTexture, smallFont, largeFont, choosePlayerSelectedTexture);
            Components.Add(creditsScene);

            buyScene = new BuyScene(this, ref helpBackgroundTexture, ref menu_bgTexture, smallFont, largeFont, choosePlayerSelectedTexture);
            Components.Add(buyScene);

            storyScene = new StoryScene(this, ref helpBackgroundTexture, ref menu_bgTexture, smallFont, largeFont, choosePlayerSelectedTexture);
            Components.Add(storyScene);

            text_bgTexture = Content.Load<Texture2D>("text-bg");

            choosePlayersScene = new ChoosePlayersScene(this, ref helpBackgroundTexture, ref choosePlayerBackgroundTexture, smallFont, largeFont, choosePlayerSelectedTexture);
            Components.Add(choosePlayersScene);

            skillLevelScene = new SkillLevelScene(this, ref helpBackgroundTexture, ref text_bgTexture, smallFont, largeFont, choosePlayerSelectedTexture);
            Components.Add(skillLevelScene);

            // The start scene shares the help background and the text panel loaded above for the
            // skill-level scene, plus its own background.
            startBackgroundTexture = Content.Load<Texture2D>("background");
            startScene = new StartScene(this, smallFont, largeFont, ref helpBackgroundTexture, ref startBackgroundTexture, ref text_bgTexture);
            Components.Add(startScene);
            
            actionElementsTexture = Content.Load<Texture2D>("actionTexture");
            actionBackgroundTexture = Content.Load<Texture2D>("GrassyRoad");
            // Uses the Center draw mode with the same ground texture that DrawGround draws.
            background = new SolnoVo.Core.ImageComponent(this, ref actionBackgroundTexture, ImageComponent.DrawMode.Center);

            scoreFont = Content.Load<SpriteFont>("score");

            KillaLiz1 = Content.Load<Texture2D>("KillaLiz1");
            KillaLiz2 = Content.Load<Texture2D>("KillaLiz2");
            KillaLiz3 = Content.Load<Texture2D>("KillaLiz3");
            KillaLiz4 = Content.Load<Texture2D>("KillaLiz4");
            KillaLiz5 = Content.Load<Texture2D>("KillaLiz5");
            KillaLiz6 = Content.Load<Texture2D>("KillaLiz6");

            BossLiz1 = Content.Load<Texture2D>("BossLiz1");
            BossLiz2 = Content.Load<Texture2D>("BossLiz2");
            BossLiz3 = Content.Load<Texture2D>("BossLiz3");
            BossLiz4 = Content.Load<Texture2D>("BossLiz4");
            BossLiz5 = Content.Load<Texture2D>("BossLiz5");
            BossLiz6 = Content.Load<Texture2D>("BossLiz6");

            marineTextureRed = Content.Load<Texture2D>("marineRed");
            marineTextureBlue = Content.Load<Texture2D>("marineBlue");
            marineTextureGreen = Content.Load<Texture2D>("marineGreen");
            marineTextureYellow = Content.Load<Texture2D>("marineYellow");
            lightTexture = Content.Load<Texture2D>("light");

            // Receives by ref the shared spriteBatch, the action sprite sheet, the ground and
            // marine textures, the light sprite, the menu backgrounds and the ripple effect, plus
            // the score font. Its Initialize is called explicitly before the scene joins
            // Components.
            actionScene = new ActionScene(this, ref spriteBatch, ref actionElementsTexture, ref actionBackgroundTexture, ref marineTextureRed, ref marineTextureBlue, ref marineTextureGreen, ref marineTextureYellow, ref lightTexture, ref menu_bgTexture, ref text_bgTexture, scoreFont, ref ripple);
            actionScene.Initialize();
            Components.Add(actionScene);

            // Must follow the creation of every scene and precede the first Update, because
            // ShowScene calls Hide on activeScene.
            startScene.Show(); // makes it visible
            activeScene = startScene;

            // Read from the device after it has been created, which is why the light map is made
            // here and not in the constructor.
            int multiSampleCount;
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            multiSampleCount = pp.MultiSampleCount;

            // The light map is lightEngineScale of the back buffer in each axis. At 1280x720 and
            // 0.125 that gives 160x90. MultiplyWithLightmap scales it back up by
            // 1/lightEngineScale, which is 8, so the two must use the same value. The multisample
            // count is copied from the back buffer's presentation parameters.
            lightMap = new RenderTarget2D(GraphicsDevice, (int)(pp.BackBufferWidth * lightEngineScale), (int)(pp.BackBufferHeight * lightEngineScale), false, SurfaceFormat.Color, DepthFormat.None, multiSampleCount, RenderTargetUsage.DiscardContents);

            base.LoadContent();
        }

        /// <summary>
        /// Hides the current scene, shows the given one and then blocks further switches for 20
        /// frames. A call made while the block lasts is dropped without queueing, so when two
        /// branches ask for a switch within 20 frames only the first takes effect. Passing the
        /// scene that is already active hides it and shows it again.
        /// </summary>
        public void ShowScene(GameScene scene)
        {
            if (switchSceneDelay > 0)
                return;
            
            switchSceneDelay = 20;
            activeScene.Hide();
            activeScene = scene;
            scene.Show();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        /// 
        protected override void Update(GameTime gameTime)
        {
            if (switchSceneDelay > 0) // delay switching to actionscene to prevent instant enemy spawn on start
            {
                switchSceneDelay--;
            }

            // Settings are reassigned every frame from the preset table, so changing
            // bloomSettingsIndex is enough to switch the bloom look from the next Update.
            bloom.Settings = BloomSettings.PresetSettings[bloomSettingsIndex];

            // Input is handled before the sounds and base.Update, so scene switches and pauses
            // caused by input in the current frame are already in place when the components
            // update.
            HandleScenesInput();

            // Every sound container's Update runs once a frame, whatever scene is active.
            for(int i = 0; i < soundEngine.Length; i++){
                soundEngine[i].Update();
            }
            for (int i = 0; i < soundMetalHits.Length; i++) {
                soundMetalHits[i].Update();
            }
            for (int i = 0; i < soundUI.Length; i++) {
                soundUI[i].Update();
            }
            for (int i = 0; i < soundAmbience.Length; i++) {
                soundAmbience[i].Update();
            }

            // Runs on every scene, menus included, so the PlayerManager service and all four of
            // its players must be available from the first frame.
            checkSomeoneBuilding();

            if (pauseDelay > 0)
                pauseDelay--;

            // Both error timers are set to 120 when their message is raised, and DrawHUD shows
            // each message while its timer is non-zero. Each message therefore lasts 120 frames,
            // which is two seconds at 60 frames a second.
            if (trialSurvivalError > 0)
                trialSurvivalError--;
            if (liveError > 0)
                liveError--;

            // Slow power counts down here, before base.Update.
            updatePower();
            // Components, including bloom and the scenes, update after all of the above has
            // changed shared state for this frame.
            base.Update(gameTime);
        }

        /// <summary>
        /// Counts the slow power down by one each frame while it is active. The wind-down sound
        /// plays on the frame the counter reaches exactly 60, one second before the end, and the
        /// power ends once the counter reaches zero. Example: a single setSlowPower gives 600, so
        /// the sound plays 540 frames later and the power ends at frame 600.
        /// </summary>
        protected void updatePower()
        {
            if (isSlowPower)
            {
                slowCooldown--;
                if (slowCooldown == 60)
                {
                    SoundHelper.PlaySound(soundUI[10], soundVolume, .8f, .5f, 0.5f);//wind down
                }
                if (slowCooldown <= 0)
                {
                    isSlowPower = false;
                }
            }
        }

        /// <summary>
        /// Adds ten seconds of frames rather than setting them, so calls stack. Two calls give 1200
        /// frames, and a call while 100 frames remain leaves 700. Because the countdown stops at
        /// zero, a fresh activation always starts from 0 + 600.
        /// </summary>
        public void setSlowPower()
        {
            isSlowPower = true;
            slowCooldown += 600; //10 seconds
        }

        /// <summary>
        /// Sets someoneBuilding to true when any of the four players has buildMode on. GetPlayer
        /// must return a player for each index, or the property read fails.
        /// </summary>
        protected void checkSomeoneBuilding()
        {
            PlayerManager pm = (PlayerManager)this.Services.GetService(typeof(PlayerManager));

            if(pm.GetPlayer(PlayerIndex.One).buildMode == true
                || pm.GetPlayer(PlayerIndex.Two).buildMode == true 
                || pm.GetPlayer(PlayerIndex.Three).buildMode == true 
                || pm.GetPlayer(PlayerIndex.Four).buildMode == true){

                    someoneBuilding = true;
            }
            else{
                    someoneBuilding = false;
            }
        }
        
        /// <summary>
        /// Shifts this frame's input into the old fields, polls new input and then runs the branch
        /// for the active scene. It must run exactly once per frame: a second call would make old
        /// and new equal and hide every press. choosePlayersScene has no branch here, so nothing in
        /// this method moves away from it.
        /// </summary>
        private void HandleScenesInput()
        {
            // Handle polling for our input, and handle addition or removal of players.
            oldGamePadState1 = gamepadState1;
            oldGamePadState2 = gamepadState2;
            oldGamePadState3 = gamepadState3;
            oldGamePadState4 = gamepadState4;

            oldKeyboardState = keyboardState;

            gamepadState1 = GamePad.GetState(PlayerIndex.One);
            gamepadState2 = GamePad.GetState(PlayerIndex.Two);
            gamepadState3 = GamePad.GetState(PlayerIndex.Three);
            gamepadState4 = GamePad.GetState(PlayerIndex.Four);

            keyboardState = Keyboard.GetState();

            // Reaching the start scene ends the current game as far as this class is concerned,
            // which is how the help and skill screens later know there is no game to return to.
            if (activeScene == startScene)
            {
                gameInProgress = false;
                HandleStartSceneInput();
            }
            else if (activeScene == helpScene)//help scene
            {
                // The help scene has two pages, 0 and 1. A confirm on page 0 moves to page 1 and
                // blocks input for 20 frames. On page 1 it leads to the story scene when a new
                // game is being set up, back to the action scene when a game is running, and
                // otherwise to the start menu.
                if (CheckEnterAny())
                {
                    SoundHelper.PlaySound(soundUI[3], soundVolume);
                    if (enterActionNext && !gameInProgress && helpScene.currentHelpScene == 1)
                    {
                        this.ShowScene(storyScene);
                    }
                    else if (gameInProgress && helpScene.currentHelpScene == 1)
                    {
                        this.ShowScene(actionScene);
                    }
                    else if(helpScene.currentHelpScene == 1)
                    {
                        this.ShowScene(startScene);
                    }
                    else
                    {
                        helpScene.currentHelpScene++;
                        switchSceneDelay = 20;
                    }
                }
                // Back on page 1 returns to page 0. On page 0 it leaves help, going to the
                // skill-level screen while a new game is being set up, to the action scene while a
                // game is running, and otherwise to the start menu.
                if (CheckEnterB())
                {
                    if (helpScene.currentHelpScene == 1)
                    {
                        helpScene.currentHelpScene = 0;
                        switchSceneDelay = 20;
                    }
                    else if(enterActionNext && !gameInProgress && helpScene.currentHelpScene == 0)
                    {
                        this.ShowScene(skillLevelScene);
                    }
                    else if (gameInProgress && helpScene.currentHelpScene == 0)
                    {
                        this.ShowScene(actionScene);
                    }
                    else if (helpScene.currentHelpScene == 0)
                    {
                        this.ShowScene(startScene);
                    }
                }
            }
            else if (activeScene == storyScene)//story scene
            {
                // A confirm on the story screen starts the new game, returns to a running game, or
                // goes back to help when neither applies.
                if (CheckEnterAny())
                {
                    SoundHelper.PlaySound(soundUI[3], soundVolume);
                    if (enterActionNext && !gameInProgress){
                        // Every new game starts afresh with the chosen players and skill. pauseDelay
                        // of 60 blocks pausing and the controller-loss check for the first second
                        // of play.
                        actionScene.ReInit();
                        MediaPlayer.Stop();
                        pauseDelay = 60;
                        this.ShowScene(actionScene);
                    }
                    else if (gameInProgress){
                        this.ShowScene(actionScene);
                    }
                    else{
                        this.ShowScene(helpScene);
                    }
                }
                // Back always returns to the help scene from here.
                if (CheckEnterB())
                {
                    this.ShowScene(helpScene);
                }
            }
            else if (activeScene == buyScene)
            {
                // A on the buy screen opens the marketplace for the pad that pressed it. B or
                // Escape returns to the start menu; the else means B is not checked in a frame
                // where A was pressed.
                if (CheckEnterA())
                {
                    SoundHelper.PlaySound(soundUI[3], soundVolume);
                    try
                    {
                        // CheckEnterA in the condition above has just set lastPlayerToHitStart,
                        // and a keyboard Enter counts as player one.
                        Guide.ShowMarketplace(lastPlayerToHitStart);
                    }
                    catch(Exception e)
                    {
                        //player needs to login to live account

                        if (liveError < 30)
                        {
                            // The error is re-armed only once the timer has fallen below 30.
                            // Example: a second failure 20 frames after the first finds liveError
                            // at 100, so no sound plays and the timer is not reset.
                            SoundHelper.PlaySound(soundUI[0], 0.5f);
                            liveError = 120;
                        }
                    }
                }
                else if (CheckEnterB())
                {
                    this.ShowScene(startScene);
                }
            }
            else if (activeScene == skillLevelScene)
            {
                // Testing switchSceneDelay here as well keeps the click sound from playing during
                // the 20-frame block, when ShowScene would refuse the switch anyway. For a new
                // game the skill screen leads to help.
                if (switchSceneDelay == 0 && CheckEnterAny())
                {
                    SoundHelper.PlaySound(soundUI[3], soundVolume);
                    if (enterActionNext && !gameInProgress)
                    {
                        this.ShowScene(helpScene);
                    }
                    else if (gameInProgress)
                    {
                        this.ShowScene(actionScene);
                    }
                    else
                    {
                        this.ShowScene(storyScene);
                    }
                }
                else if (CheckEnterB())
                {
                    // Back returns to the player-selection screen.
                    this.ShowScene(choosePlayersScene);
                }
            }
            else if (activeScene == creditsScene)
            {
                // Any confirm or back press leaves the credits, going to the buy screen in trial
                // mode and to the start menu otherwise.
                if (CheckEnterAny() || CheckEnterB())//if we push back button from credits scene, go back to mainmenu
                {
                    SoundHelper.PlaySound(soundUI[3], soundVolume);
                    if (startScene.isTrialMode)
                    {
                        this.ShowScene(buyScene);
                    }
                    else
                    {
                        this.ShowScene(startScene);
                    }
                }
            }
            else if (activeScene == actionScene)
            {
                // Marks the game as running on every frame the action scene is shown, which is
                // what later lets the help and skill screens return here.
                gameInProgress = true;
                HandleActionInput();
            }
        }

        /// <summary>
        /// Enter counts on its release, while A or Start on a pad counts on the press. Pads are
        /// checked in order 1 to 4 and the first match is stored as lastPlayerToHitStart; for
        /// example, if pads 2 and 3 both press A in the same frame, Two is stored. A keyboard Enter
        /// is recorded as player one.
        /// </summary>
        private bool CheckEnterA()
        {
            bool hitEnter = (oldKeyboardState.IsKeyDown(Keys.Enter) && keyboardState.IsKeyUp(Keys.Enter))
                || (oldGamePadState1.Buttons.A != ButtonState.Pressed && gamepadState1.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState1.Buttons.Start != ButtonState.Pressed && gamepadState1.Buttons.Start == ButtonState.Pressed);
            if (hitEnter)
            {
                lastPlayerToHitStart = PlayerIndex.One;
                return hitEnter;
            }
            hitEnter = (oldGamePadState2.Buttons.A != ButtonState.Pressed && gamepadState2.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.Start != ButtonState.Pressed && gamepadState2.Buttons.Start == ButtonState.Pressed);
            if (hitEnter)
            {
                lastPlayerToHitStart = PlayerIndex.Two;
                return hitEnter;
            }
            hitEnter = (oldGamePadState3.Buttons.A != ButtonState.Pressed && gamepadState3.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.Start != ButtonState.Pressed && gamepadState3.Buttons.Start == ButtonState.Pressed);
            if (hitEnter)
            {
                lastPlayerToHitStart = PlayerIndex.Three;
                return hitEnter;
            }
            hitEnter = (oldGamePadState4.Buttons.A != ButtonState.Pressed && gamepadState4.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.Start != ButtonState.Pressed && gamepadState4.Buttons.Start == ButtonState.Pressed);
            if (hitEnter)
            {
                lastPlayerToHitStart = PlayerIndex.Four;
                return hitEnter;
            }
            return hitEnter;
        }

        /// <summary>
        /// True on an Escape release or on a fresh B or Back press on any pad. It does not record
        /// which pad pressed.
        /// </summary>
        private bool CheckEnterB()
        {
            return (oldKeyboardState.IsKeyDown(Keys.Escape) && keyboardState.IsKeyUp(Keys.Escape))
                || (oldGamePadState1.Buttons.B != ButtonState.Pressed && gamepadState1.Buttons.B == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.B != ButtonState.Pressed && gamepadState2.Buttons.B == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.B != ButtonState.Pressed && gamepadState3.Buttons.B == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.B != ButtonState.Pressed && gamepadState4.Buttons.B == ButtonState.Pressed)
                || (oldGamePadState1.Buttons.Back != ButtonState.Pressed && gamepadState1.Buttons.Back == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.Back != ButtonState.Pressed && gamepadState2.Buttons.Back == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.Back != ButtonState.Pressed && gamepadState3.Buttons.Back == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.Back != ButtonState.Pressed && gamepadState4.Buttons.Back == ButtonState.Pressed);
        }

        /// <summary>
        /// Like CheckEnterB but without the B buttons; only the start scene uses it, to quit.
        /// </summary>
        private bool CheckEnterBack()
        {
            return (oldKeyboardState.IsKeyDown(Keys.Escape) && keyboardState.IsKeyUp(Keys.Escape))
                || (oldGamePadState1.Buttons.Back != ButtonState.Pressed && gamepadState1.Buttons.Back == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.Back != ButtonState.Pressed && gamepadState2.Buttons.Back == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.Back != ButtonState.Pressed && gamepadState3.Buttons.Back == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.Back != ButtonState.Pressed && gamepadState4.Buttons.Back == ButtonState.Pressed);
                                                               
        }

        /// <summary>
        /// Accepts everything CheckEnterA does plus an Escape release and a fresh X or Y press on
        /// any pad. Because Escape also satisfies CheckEnterB, a branch that tests both can react
        /// to the same Escape twice in one frame.
        /// </summary>
        private bool CheckEnterAny()
        {
            bool hitEnter = (oldKeyboardState.IsKeyDown(Keys.Enter) && keyboardState.IsKeyUp(Keys.Enter))
                || (oldKeyboardState.IsKeyDown(Keys.Escape) && keyboardState.IsKeyUp(Keys.Escape))
                || (oldGamePadState1.Buttons.A != ButtonState.Pressed && gamepadState1.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState1.Buttons.Start != ButtonState.Pressed && gamepadState1.Buttons.Start == ButtonState.Pressed);
                if (hitEnter)
                {
                    lastPlayerToHitStart = PlayerIndex.One;
                    return hitEnter;
                }
            hitEnter = (oldGamePadState2.Buttons.A != ButtonState.Pressed && gamepadState2.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.Start != ButtonState.Pressed && gamepadState2.Buttons.Start == ButtonState.Pressed);
                if (hitEnter)
                {
                    lastPlayerToHitStart = PlayerIndex.Two;
                    return hitEnter;
                }
            hitEnter = (oldGamePadState3.Buttons.A != ButtonState.Pressed && gamepadState3.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.Start != ButtonState.Pressed && gamepadState3.Buttons.Start == ButtonState.Pressed);
                if (hitEnter)
                {
                    lastPlayerToHitStart = PlayerIndex.Three;
                    return hitEnter;
                }
            hitEnter = (oldGamePadState4.Buttons.A != ButtonState.Pressed && gamepadState4.Buttons.A == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.Start != ButtonState.Pressed && gamepadState4.Buttons.Start == ButtonState.Pressed);
                if (hitEnter)
                {
                    lastPlayerToHitStart = PlayerIndex.Four;
                    return hitEnter;
                }
            
            //pressing X or Y on xbox controller
            hitEnter = (oldGamePadState1.Buttons.X != ButtonState.Pressed && gamepadState1.Buttons.X == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.X != ButtonState.Pressed && gamepadState2.Buttons.X == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.X != ButtonState.Pressed && gamepadState3.Buttons.X == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.X != ButtonState.Pressed && gamepadState4.Buttons.X == ButtonState.Pressed)
                || (oldGamePadState1.Buttons.Y != ButtonState.Pressed && gamepadState1.Buttons.Y == ButtonState.Pressed)
                || (oldGamePadState2.Buttons.Y != ButtonState.Pressed && gamepadState2.Buttons.Y == ButtonState.Pressed)
                || (oldGamePadState3.Buttons.Y != ButtonState.Pressed && gamepadState3.Buttons.Y == ButtonState.Pressed)
                || (oldGamePadState4.Buttons.Y != ButtonState.Pressed && gamepadState4.Buttons.Y == ButtonState.Pressed);

            // A press of X or Y leaves lastPlayerToHitStart as it was, since no pad index is
            // recorded for those buttons.
            return hitEnter;
        }
        
        /// <summary>
        /// In the action scene Enter and Start count on their release, unlike the menus, where a
        /// pad counts on the press. When the game is over, the press returns to the start menu
        /// after a ReInit, or, if the game was beaten, goes to credits without resetting. Otherwise
        /// it pauses the game, but never unpauses it. The RoundManager service must be registered
        /// for the pause test.
        /// </summary>
        private void HandleActionInput()
        {
            bool hitEnter = (oldKeyboardState.IsKeyDown(Keys.Enter) && keyboardState.IsKeyUp(Keys.Enter))
                || (oldGamePadState1.Buttons.Start == ButtonState.Pressed && gamepadState1.Buttons.Start != ButtonState.Pressed)
                || (oldGamePadState2.Buttons.Start == ButtonState.Pressed && gamepadState2.Buttons.Start != ButtonState.Pressed)
                || (oldGamePadState3.Buttons.Start == ButtonState.Pressed && gamepadState3.Buttons.Start != ButtonState.Pressed)
                || (oldGamePadState4.Buttons.Start == ButtonState.Pressed && gamepadState4.Buttons.Start != ButtonState.Pressed);


            if (hitEnter)
            {
                if (actionScene.GameOver && actionScene.GameBeat == false)//if we complete a scene and press enter, send us back to startscene
                {
                    MediaPlayer.Stop();
                    actionScene.ReInit();
                    this.ShowScene(startScene);
                }
                else if (actionScene.GameOver && actionScene.GameBeat == true)//! added this block to kill inputs after a win
                {
                    this.ShowScene(creditsScene);
                }
                else
                {
                    RoundManager rm = (RoundManager)this.Services.GetService(typeof(RoundManager));

                    // activeScene is tested again because the Enter handling above may already
                    // have switched away in this same call. No pause is made during pauseDelay or
                    // while RoundManager reports round 40.
                    if (!actionScene.Paused && this.activeScene == actionScene && pauseDelay == 0 && rm.roundNum != 40)
                    {
                        actionScene.Paused = true;
                    }
                }
            }
            // The game pauses when the system Guide opens and resumes when it closes, but only if
            // the pause was the one made here. Example: a player pauses from the game's menu and
            // then the Guide opens. pausedForGuide stays false, so closing the Guide leaves the
            // game paused.
            if (Guide.IsVisible)
            {
                if (!actionScene.Paused && this.activeScene == actionScene && pauseDelay == 0)
                {
                    pausedForGuide = true;
                    actionScene.Paused = true;
                }
            }
            else
            {
                if (actionScene.Paused && this.activeScene == actionScene && pausedForGuide)
                {
                    pausedForGuide = false;
                    actionScene.Paused = false;
                }
            }
            // Reset each frame so the message clears once the pad reconnects. If several enabled
            // pads are missing, the highest-numbered one is reported. Unpausing is left to the
            // game's own menu. Player 1 without a pad plays on keyboard and mouse, so pad 1 pauses
            // only in the frame it is lost, and after unpausing player 1 goes on with the keyboard.
            // Its message stays while that pause lasts and the pad is still gone.
            if (controllerDisconnected != 1 || !actionScene.Paused || gamepadState1.IsConnected)
                controllerDisconnected = -1;
            if (this.activeScene == actionScene && pauseDelay == 0)
            {
                // Pad 1 is tested on the change from connected to disconnected. Pads 2 to 4 are
                // tested on their current state alone, so for them Paused is set again every frame
                // while the pad is missing and the game cannot resume until it returns.
                if (player1Enabled == true && oldGamePadState1.IsConnected && gamepadState1.IsConnected == false)
                {
                    actionScene.Paused = true;
                    controllerDisconnected = 1;
                }
                if (player2Enabled == true && gamepadState2.IsConnected == false)
                {
                    actionScene.Paused = true;
                    controllerDisconnected = 2;
                }
                if (player3Enabled == true && gamepadState3.IsConnected == false)
                {
                    actionScene.Paused = true;
                    controllerDisconnected = 3;
                }
                if (player4Enabled == true && gamepadState4.IsConnected == false)
                {
                    actionScene.Paused = true;
                    controllerDisconnected = 4;
                }
            }
        }

        /// <summary>
        /// Escape or Back quits. Exit does not end this method, so the menu check below still runs
        /// in the same frame. A or Enter then acts on the selected menu entry; an index outside 0
        /// to 5 only plays the click.
        /// </summary>
        private void HandleStartSceneInput()
        {
            if (CheckEnterBack())
            {
                this.Exit();
            }

            // Handle menu navigation and submit action
            if (CheckEnterA())
            {
                SoundHelper.PlaySound(soundUI[3], soundVolume);
                switch (startScene.SelectedMenuIndex)
                {
                    case 0://story
                        {
                            enterActionNext = true;
                            // The first entry selects GameType.Defense and then the
                            // player-selection screen.
                            this.gameType = (int)GameType.Defense;
                            this.ShowScene(choosePlayersScene);
                            break;
                        }
                    case 1:
                        {
                            if (startScene.isTrialMode)
                            {
                                // In trial mode the second entry only raises the 120-frame error
                                // message; it re-arms only after the timer has fallen below 30, so
                                // repeated presses do not replay the sound every time.
                                if (trialSurvivalError < 30)
                                {
                                    SoundHelper.PlaySound(soundUI[0], 0.5f);
                                    trialSurvivalError = 120;
                                }
                            }
                            else//not demo mode
                            {
                                enterActionNext = true;
                                this.gameType = 1;
                                this.ShowScene(choosePlayersScene);
                            }
                            break;
                        }
                    case 2://help scene
                        {
                            enterActionNext = false;
                            this.ShowScene(helpScene);
                            break;
                        }
                    case 3: //credits scene
                        {
                            enterActionNext = false;
                            // Music is stopped only if it is playing before the credits open.
                            if (MediaPlayer.State == MediaState.Playing)
                            {
                                MediaPlayer.Stop();
                            }
                            this.ShowScene(creditsScene);
                            break;
                        }
                    case 4: //quit startscene
                        {
                            MediaPlayer.Stop();
                            // Stops the music before asking the game to exit.
                            this.Exit();
                            break;
                        }
                    case 5: // buy the game from start scene
                        {
                            // Opens the buy screen without changing enterActionNext or the game
                            // type.
                            this.ShowScene(buyScene);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the slow-power icon with an alpha pulse. With fadeSpeed = 2 the period is 200 ticks. In
        /// the upper 100 ticks of each period alpha falls from 255 toward 57. In the lower 100
        /// ticks it rises from 55 toward 253. Example: slowCooldown = 150 gives 150 % 200 = 150 ≥
        /// 100, so A = 255 − 2·50 = 155.
        /// </summary>
        protected void DrawSlowPower(GameTime gameTime)
        {
            if (isSlowPower)
            {
                Color c = Color.White;
                int fadeSpeed = 2; // A larger value fades in and out more quickly
                if ((slowCooldown % (400 / fadeSpeed)) >= (200 / fadeSpeed))
                {
                    c.A = (byte)(255 - fadeSpeed * (slowCooldown % (200 / fadeSpeed)));
                }
                else
                {
                    c.A = (byte)(55 + fadeSpeed * (slowCooldown % (200 / fadeSpeed)));

                }
                // The source rectangle is 56 by 74 and its origin (28, 37) is that rectangle's
                // centre, so the icon is centred on (Width / 2, 620). At the default width that is
                // (640, 620), and at scale 0.75 it covers about 42 by 55.5 pixels.
                Rectangle source = new Rectangle(230, 150, 56, 74);
                spriteBatch.Draw(actionElementsTexture, new Vector2(Width / 2, 620), source, c, 0f, new Vector2(28, 37), .75f, SpriteEffects.None, 0);
            }
        }
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        /// 

        protected override void Draw(GameTime gameTime)
        {
            if (this.gameInProgress && !actionScene.GameOver){
                DrawWithLights(gameTime);
            }
            else{
                DrawLowerLevel(gameTime);
                DrawUpperLevel(gameTime);
                DrawHUD(gameTime);
            }

            // Each sample is 1000 divided by the whole milliseconds of the frame. At the fixed 60
            // frames a second, ElapsedGameTime.Milliseconds is 16, which gives 62, and a 17 ms
            // frame gives 58. A zero-millisecond frame writes nothing but still advances the slot.
            // The mean always divides by 30, so until the ring fills it reads low: after 15 frames
            // of 62 it shows 930 / 30 = 31.
            if (calculateFPS)
            {
                //mostly FPS Debug
                if (gameTime.ElapsedGameTime.Milliseconds != 0)
                {
                    //add new entry
                    fpsHistory[fpsCounter] = 1000 / gameTime.ElapsedGameTime.Milliseconds;
                }

                //iterate one step
                fpsCounter++;

                //if we moved beyond the array, reset
                if (fpsCounter == 30)
                {
                    fpsCounter = 0;
                }

                //sum them up
                int sum = 0;
                for (int i = 0; i < 30; i++)
                {
                    sum += fpsHistory[i];
                }
                //divide by total number of history
                fps = sum / 30;

            }
        }

        /// <summary>
        /// Renders the light map first, while nothing has reached the back buffer yet, and then the
        /// ground layer. The multiply darkens only what is drawn before it, so the upper level and
        /// HUD drawn afterwards are left at full brightness.
        /// </summary>
        protected void DrawWithLights(GameTime gameTime){
            //fun with light mapping!!
            DrawLightmap(gameTime);
            DrawLowerLevel(gameTime);

            MultiplyWithLightmap(gameTime);

            DrawUpperLevel(gameTime);

            DrawHUD(gameTime);//! Moved emitter health to start of HUD Draw, needs to be out of pixel shader
        }

        /// <summary>
        /// Draws everything that sits under the lighting multiply. This covers the ground, enemy
        /// bodies and shadows, the components' own Draw, and the HUD layers of enemies, bunker,
        /// players' bases, barriers, distortion, shields and bombs, then the ice particles. Each
        /// group gets its own Begin/End so it can use its own sort mode and blend state, and the
        /// groups stack in call order because each batch is flushed at End.
        /// </summary>
        private void DrawLowerLevel(GameTime gameTime)
        {
            // Draw the background
            SpriteSortMode p = SpriteSortMode.Deferred;
            // Runs on the menus as well, so the ground and everything DrawGround fetches are drawn
            // behind the menu scenes.
            spriteBatch.Begin(p, BlendState.NonPremultiplied);
                DrawGround(gameTime);
            spriteBatch.End();
            if (gameInProgress)
            {
                // Texture sort mode groups sprites by texture inside a batch, so draw order within
                // the batch follows texture rather than call order. Putting dead shadows, dead
                // bodies and live shadows in three separate batches keeps them stacked in that
                // order.
                spriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied);
                    EnemyOneManager eom;
                    eom = (EnemyOneManager)this.Services.GetService(typeof(EnemyOneManager));
                    eom.DrawDeadShadow();
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied);
                    eom = (EnemyOneManager)this.Services.GetService(typeof(EnemyOneManager));
                    eom.DrawDead(gameTime);
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied);
                    eom = (EnemyOneManager)this.Services.GetService(typeof(EnemyOneManager));
                    eom.DrawLiveShadow();
                spriteBatch.End();
            }
            // base.Draw runs the components' Draw between this Begin and End. When no game is in
            // progress the pair is opened and closed with nothing drawn in it.
            spriteBatch.Begin(p, BlendState.NonPremultiplied);
            if (gameInProgress)
            {
                // Allow each game component to draw itself
                base.Draw(gameTime);
            }
            spriteBatch.End();
            if (gameInProgress)
            {
                spriteBatch.Begin(SpriteSortMode.Texture, BlendState.NonPremultiplied);
                    EnemyOneManager eom;
                    eom = (EnemyOneManager)this.Services.GetService(typeof(EnemyOneManager));
                    eom.DrawHUD(gameTime);
                spriteBatch.End();

                spriteBatch.Begin(p, BlendState.NonPremultiplied);
                    Bunker b = (Bunker)this.Services.GetService(typeof(Bunker));
                    b.DrawHUD(gameTime);

                    PlayerManager pm = (PlayerManager)this.Services.GetService(typeof(PlayerManager));
                    pm.DrawBase(gameTime);

                    BarrierManager barrierManager= (BarrierManager)this.Services.GetService(typeof(BarrierManager));
                    barrierManager.DrawHUD(gameTime);
                spriteBatch.End();

                // DistortManager.DrawHUD is called between two batches, with no batch open.
                DistortManager dm = (DistortManager)this.Services.GetService(typeof(DistortManager));
                dm.DrawHUD(gameTime);

                spriteBatch.Begin(p, BlendState.NonPremultiplied);
                    b = (Bunker)this.Services.GetService(typeof(Bunker));
                    b.DrawShield(gameTime);

                    pm = (PlayerManager)this.Services.GetService(typeof(PlayerManager));
                    pm.DrawShield(gameTime);

                    BombManager bm = (BombManager)this.Services.GetService(typeof(BombManager));
                    bm.DrawHUD(gameTime);
                spriteBatch.End();

                //placed under ground texture
                //to render particle systems overtop the player
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                    // Additive blending adds the particle colours onto what lies beneath, so
                    // overlapping ice particles brighten each other instead of covering each
                    // other.
                    IceSmokeParticleSystem ise;
                    ise = (IceSmokeParticleSystem)this.Services.GetService(typeof(IceSmokeParticleSystem));
                    ise.DrawHUD(gameTime);

                    IcethrowerParticleSystem ice;
                    ice = (IcethrowerParticleSystem)this.Services.GetService(typeof(IcethrowerParticleSystem));
                    ice.DrawHUD(gameTime);
                spriteBatch.End();
            }

        }

        /// <summary>
        /// Draws what must stay above the lighting multiply. Players and health bars go in a normal
        /// batch, then explosion and sparkle particles and the HUD of the three tower managers go
        /// in one additive batch. It does nothing when no game is in progress.
        /// </summary>
        public void DrawUpperLevel(GameTime gameTime)
        {
            if (!gameInProgress)
            {
                return;
            }
         
            SpriteSortMode p = SpriteSortMode.Deferred;
            if (gameInProgress)
            {

                // Players and health bars use non-premultiplied alpha, so textures with straight
                // alpha blend correctly over the lit scene.
                spriteBatch.Begin(p, BlendState.NonPremultiplied);
                    PlayerManager pm = (PlayerManager)this.Services.GetService(typeof(PlayerManager));
                    pm.DrawHUD(gameTime);

                    HealthbarManager hbm = (HealthbarManager)this.Services.GetService(typeof(HealthbarManager));
                    hbm.DrawHUD(gameTime);
                spriteBatch.End();

                //placed on top of player texture
                //to render particle systems overtop the player
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                    ExplosionParticleSystem exp;
                    exp = (ExplosionParticleSystem)this.Services.GetService(typeof(ExplosionParticleSystem));
                    exp.DrawHUD(gameTime);

                    SparkleParticleSystem svs;
                    svs = (SparkleParticleSystem)this.Services.GetService(typeof(SparkleParticleSystem));
                    svs.DrawHUD(gameTime);

                    RocketTowerManager rtm = (RocketTowerManager)this.Services.GetService(typeof(RocketTowerManager));
                    rtm.DrawHUD(gameTime);

                    IceTowerManager itm = (IceTowerManager)this.Services.GetService(typeof(IceTowerManager));
                    itm.DrawHUD(gameTime);

                    LaserTowerManager ltm = (LaserTowerManager)this.Services.GetService(typeof(LaserTowerManager));
                    ltm.DrawHUD(gameTime);
                spriteBatch.End();
            }

        }

        /// <summary>
        /// Runs the bloom pass first, then draws every overlay in one batch. The branches below
        /// pick what to draw from gameInProgress and activeScene. The start scene's HUD and the two
        /// error messages are checked outside those branches, and the batch is ended only at the
        /// very end.
        /// </summary>
        public void DrawHUD(GameTime gameTime){            
            bloom.DrawBloom(gameTime);
            SpriteSortMode p = SpriteSortMode.Deferred;
            spriteBatch.Begin(p, BlendState.NonPremultiplied);

            if (gameInProgress)
            {
                Score score = (Score)this.Services.GetService(typeof(Score));
                score.DrawHUD(gameTime);
                DrawSlowPower(gameTime); //Draw Slow Power

                // With a game in progress and an in-game scene active, the disconnection message,
                // floating and error texts, the in-game menu and the game-over screen are drawn.
                // While a game is in progress but one of the listed menu scenes is open, that
                // scene's HUD is drawn instead.
                if (this.activeScene != choosePlayersScene && this.activeScene != helpScene && this.activeScene != creditsScene  && this.activeScene != skillLevelScene  && this.activeScene != buyScene )
                {
                    if (!actionScene.GameOver)
                    {
                        //draw disconnection error
                        if (controllerDisconnected != -1)
                        {
                            // Built fresh each frame from the stored pad number, so a value of 2
                            // shows a message naming controller 2.
                            string[] disconnectMessage = { "Controller " + controllerDisconnected.ToString() + " disconnected" };
                            this.drawBackground(disconnectMessage, new Vector2(Width / 2, 200));
                            this.drawText(disconnectMessage, new Vector2(Width / 2, 200), true);
                        }

                        //draw floating text
                        TextManager tm;
                        tm = (TextManager)this.Services.GetService(typeof(TextManager));
                        tm.DrawHUD(gameTime);

                        ErrorText et;
                        et = (ErrorText)this.Services.GetService(typeof(ErrorText));
                        et.DrawHUD(gameTime);
                    }

                    //draw my menu
                    InGameMenu m;
                    m = (InGameMenu)this.Services.GetService(typeof(InGameMenu));
                    m.DrawHUD(gameTime);

                    GameOverScreen gms;
                    gms = (GameOverScreen)this.Services.GetService(typeof(GameOverScreen));
                    gms.DrawHUD(gameTime);
                }
                else
                {

                    if (this.activeScene == choosePlayersScene)
                    {
                        choosePlayersScene.DrawHUD(gameTime);
                    }
                    if (this.activeScene == helpScene)
                    {
                        helpScene.DrawHUD(gameTime);
                    }
                    if (this.activeScene == creditsScene)
                    {
                        creditsScene.DrawHUD(gameTime);
                    }
                    if (this.activeScene == buyScene)
                    {
                        buyScene.DrawHUD(gameTime);
                    }
                    if (this.activeScene == skillLevelScene)
                    {
                        skillLevelScene.DrawHUD(gameTime);
                    }
                    if (this.activeScene == storyScene)
                    {
                        storyScene.DrawHUD(gameTime);
                    }
                }

                // The round display is drawn whenever a game is in progress, even while one of the
                // menu scenes is open over it.
                RoundManager rm;
                rm = (RoundManager)this.Services.GetService(typeof(RoundManager));
                rm.DrawHUD(gameTime);
            }
            else
            {
                if (this.activeScene == choosePlayersScene)
                {
                    choosePlayersScene.DrawHUD(gameTime);
                }
                if (this.activeScene == helpScene)
                {
                    helpScene.DrawHUD(gameTime);
                }
                if (this.activeScene == creditsScene)
                {
                    creditsScene.DrawHUD(gameTime);
                }
                if (this.activeScene == buyScene)
                {
                    buyScene.DrawHUD(gameTime);
                }
                if (this.activeScene == skillLevelScene)
                {
                    skillLevelScene.DrawHUD(gameTime);
                }
                if (this.activeScene == storyScene)
                {
                    storyScene.DrawHUD(gameTime);
                }
            }
            
            if (this.activeScene == startScene)
            {
                startScene.DrawHUD(gameTime);
            }

            // Both error messages appear only on the start and buy screens, though their timers
            // keep counting down in Update on every screen.
            if (this.activeScene == startScene || this.activeScene == buyScene)
            {
                drawTrialError();
                drawLiveError();
            }

            DrawMouse();

            spriteBatch.End();
        }

        /// <summary>
        /// Draws the ground layer in stacking order: first the background, positioned by its own
        /// centre so a texture of any size stays centred on the screen. Then come the bunker, the
        /// action scene's shadows, the ground parts of the three tower types and the players'
        /// ground parts. It also runs on the menus, so these services must exist there too.
        /// </summary>
        private void DrawGround(GameTime gameTime)
        {
                // Draw the map background (before all HUD elements)
                spriteBatch.Draw
                 (actionBackgroundTexture,
                 new Vector2(Width / 2, Height / 2), // position
                 null,
                 Color.White,
                 0,
                 new Vector2(actionBackgroundTexture.Width / 2, actionBackgroundTexture.Height / 2), //center
                 1.0f, // scale = 100%
                 SpriteEffects.None,
                 0 // layer depth
                 );

                Bunker b = (Bunker)this.Services.GetService(typeof(Bunker));
                b.Draw(gameTime);

            // Shadows go after the bunker and before the towers and players, so they lie under
            // those sprites.
            actionScene.DrawShadow();

                RocketTowerManager rtm = (RocketTowerManager)this.Services.GetService(typeof(RocketTowerManager));
                rtm.DrawGround(gameTime);

                IceTowerManager etm = (IceTowerManager)this.Services.GetService(typeof(IceTowerManager));
                etm.DrawGround(gameTime);

                LaserTowerManager ltm = (LaserTowerManager)this.Services.GetService(typeof(LaserTowerManager));
                ltm.DrawGround(gameTime);

                PlayerManager pm = (PlayerManager)this.Services.GetService(typeof(PlayerManager));
                pm.DrawGround(gameTime);
        }

        /// <summary>
        /// Draws the semi-transparent panel behind a block of text, sized from the widest line. The
        /// array must hold at least one line. Example: one line measuring 400 by 40 gives the
        /// source rectangle (50, 50, 450, 90) of text_bgTexture and the origin (225, 45). At scale
        /// 0.5 that is a 225 by 45 pixel panel centred on position.
        /// </summary>
        private void drawBackground(string[] TextToDraw, Vector2 position)
        {
            SpriteFont font = this.largeFont;
            Vector2 size = font.MeasureString(TextToDraw[0]);
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 v = font.MeasureString(TextToDraw[i]);
                if (v.X > size.X)
                {
                    size = v;
                }
            }
            // The height is the widest line's height times the line count, plus a 50-pixel margin
            // in each direction before the half-scale draw.
            Rectangle backgroundLocation = new Rectangle(50, 50, (int)size.X + 50, ((int)size.Y * TextToDraw.Length) + 50);
            spriteBatch.Draw(text_bgTexture, position, backgroundLocation, new Color(Color.White, 200), 0, new Vector2(backgroundLocation.Width / 2, backgroundLocation.Height / 2), .5f, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Draws each line twice at half scale, first in black one pixel down and right as a shadow
        /// and then in white. With centerText each line is centred on its own width; otherwise
        /// every line uses the widest line's centre as its origin, so all lines share one left
        /// edge.
        /// </summary>
        private void drawText(string[] TextToDraw, Vector2 position, bool centerText)
        {
            SpriteFont font = this.largeFont;
            float lineSpacing = font.MeasureString(TextToDraw[0]).Y;
            Vector2 size = font.MeasureString(TextToDraw[0]);
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 v = font.MeasureString(TextToDraw[i]);
                if (v.X > size.X)
                {
                    size = v;
                }
            }
            // Starts the cursor so the block is centred vertically on position. Example: two lines
            // of height 40 start at position.Y − 20 and the second line sits at position.Y + 20.
            Vector2 cursor = new Vector2(position.X, position.Y - ((TextToDraw.Length - 1) * lineSpacing) / 2);
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Color tempColor = Color.White;

                if (centerText)
                {
                    size = font.MeasureString(TextToDraw[i]);
                }
                spriteBatch.DrawString(font, TextToDraw[i], new Vector2(cursor.X + 1, cursor.Y + 1), new Color(Color.Black.R, Color.Black.G, Color.Black.B, (byte)255), 0, new Vector2(size.X / 2, size.Y / 2), .5f, SpriteEffects.None, 1);
                spriteBatch.DrawString(font, TextToDraw[i], new Vector2(cursor.X, cursor.Y), new Color(tempColor.R, tempColor.G, tempColor.B, (byte)255), 0, new Vector2(size.X / 2, size.Y / 2), .5f, SpriteEffects.None, 1);
                cursor = new Vector2(cursor.X, cursor.Y + lineSpacing);
            }
        }
        /// <summary>
        /// Frames left to show the trial survival message. The start menu sets it to 120 and Update
        /// lowers it.
        /// </summary>
        private int trialSurvivalError = 0;

        /// <summary>
        /// Draws the trial message at (Width / 2, 600) while its timer is non-zero. It relies on
        /// DrawHUD having already opened the batch.
        /// </summary>
        private void drawTrialError()
        {
            if (trialSurvivalError == 0)
                return;

            string[] error = { "Survival Mode disabled in trial" };
            this.drawBackground(error, new Vector2(Width / 2, 600));
            this.drawText(error, new Vector2(Width / 2, 600), true);

            
        }

        /// <summary>
        /// Frames left to show the sign-in message. The buy screen sets it to 120 after a failed
        /// marketplace call, and Update lowers it.
        /// </summary>
        private int liveError;
        /// <summary>
        /// Defaults to PlayerIndex.One, the enum's zero value. CheckEnterA and CheckEnterAny update
        /// it, and the marketplace call reads it.
        /// </summary>
        private PlayerIndex lastPlayerToHitStart;

        /// <summary>
        /// Draws the sign-in message at (Width / 2, 650), below the trial message, while its timer
        /// is non-zero, inside DrawHUD's open batch.
        /// </summary>
        private void drawLiveError()
        {
            if (liveError == 0)
                return;

            string[] error = { "Sign in to Live-enabled account to purchase" };
            this.drawBackground(error, new Vector2(Width / 2, 650));
            this.drawText(error, new Vector2(Width / 2, 650), true);
        }

        /// <summary>
        /// Marks every tile the map reports as not clear with a 10 by 10 half-transparent red
        /// square centred on the tile. It returns at once when the action scene has no map, and it
        /// needs an open batch.
        /// </summary>
        private void DrawMapDebug()
        {
            Map m = actionScene.map;

            if (m == null)
                return;

            for (int x = 0; x < m.Width; x++)
            {
                for (int y = 0; y < m.Height; y++)
                {
                    MapLocation ml = new MapLocation(x, y);
                    if (!(m.IsTileClear(ml)))
                    {
                        spriteBatch.Draw
                         (actionElementsTexture,
                         m.GetTileCenter(ml), // position
                         new Rectangle(15, 475, 10, 10),
                         new Color(255, 0, 0, 150),
                         0,
                         new Vector2(5, 5), //center
                         1.0f, // scale = 100%
                         SpriteEffects.None,
                         1 // layer depth
                         );
                    }
                }
            }
        }

        private void DrawMouse()
        {
        }

        #region lightMapping
        // The colour blending of DrawLightmap. Destination factor One keeps what is already in the
        // light map and adds to it, so overlapping lights brighten each other instead of replacing
        // each other. The source is weighted by the destination alpha of the target, and the
        // target was cleared to black. The result therefore depends on what alpha the earlier
        // lights have written into the map: the alpha channel blends apart (One, Zero), so each
        // light writes its own alpha over what was there.
        private readonly BlendState lightMapBlend = new BlendState
        {
            ColorWriteChannels = ColorWriteChannels.All,
            ColorSourceBlend = Blend.DestinationAlpha,
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.Zero,
            AlphaBlendFunction = BlendFunction.Add
        };

        // The colour blending of MultiplyWithLightmap. Source Zero and destination SourceColor
        // must stay for this to be a pure multiply. Any other pair would add the light map on top
        // of the scene instead of darkening it. Alpha is blended with the same factors.
        private readonly BlendState multiplyBlend = new BlendState
        {
            ColorSourceBlend = Blend.Zero,
            ColorDestinationBlend = Blend.SourceColor,
            ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.SourceAlpha,
            AlphaBlendFunction = BlendFunction.Add
        };

        /// <summary>
        /// Renders all active lights into the small light-map target, which starts cleared to black
        /// so unlit areas stay black. Afterwards the render target is reset to the back buffer, so
        /// everything drawn later lands on screen.
        /// </summary>
        private void DrawLightmap(GameTime gameTime)
        {
            // Set the render target
            GraphicsDevice.SetRenderTarget(lightMap);

            // Clear the backbuffer
            GraphicsDevice.Clear(Color.Black);

            // Begin the sprite batch 
            spriteBatch.Begin(SpriteSortMode.Deferred, lightMapBlend);
            
            LightEngine le = (LightEngine)this.Services.GetService(typeof(LightEngine));

            // Lights are drawn in list order. A light is skipped when exists is false or its
            // colour has a red component of 0, so a light coloured purely green or blue never
            // reaches the map.
            foreach (LightSource light in le.lights)
            {
                if (light.exists == true && light.spriteColor.R > 0)
                    light.Draw(ref spriteBatch, gameTime);
            }
            // End the sprite batch
            spriteBatch.End();

            // Reset the render target
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Stretches the light map over the scene from the top-left corner at 1 / lightEngineScale,
        /// which is 8, so 160 by 90 covers 1280 by 720. With multiplyBlend each scene pixel is
        /// multiplied by the light-map colour: mid-grey (128, 128, 128) roughly halves the
        /// brightness, and black leaves the pixel black.
        /// </summary>
        private void MultiplyWithLightmap(GameTime gameTime)
        {
            // Begin the sprite batch
            spriteBatch.Begin(SpriteSortMode.Deferred, multiplyBlend);

            // Draw the Lightmap
            spriteBatch.Draw(lightMap, Vector2.Zero, new Rectangle(0, 0, lightMap.Width, lightMap.Height), Color.White, 0.0f, Vector2.Zero, 1 / lightEngineScale, SpriteEffects.None, 0);

            // End the sprite batch
            spriteBatch.End();
        }
        #endregion
    }
}
