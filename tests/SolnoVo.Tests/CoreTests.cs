using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using SolnoVo.Core;
using Xunit;

namespace SolnoVo.Tests
{
    /// <summary>
    /// The core classes of issue 4 (GameScene, Sprite, SoundHelper, the game type, the error
    /// screen), as the real Game1 uses them.
    /// </summary>
    public class CoreTests
    {
        // Guards GameScene: only the start scene shows at start; a switch hides the old scene and shows the new, and only the shown scene's children update.
        [Fact]
        public void ShownSceneAloneUpdatesItsChildren()
        {
            var g = new TestGame();
            bool othersHidden = false, startHidden = false, chooseShown = false, joined = false;
            int startMenuIndex = -1;
            g.At(1, () => othersHidden = new GameScene[] { g.helpScene, g.creditsScene, g.buyScene, g.storyScene, g.choosePlayersScene, g.skillLevelScene, g.actionScene }.All(s => !s.Visible && !s.Enabled)
                                         && g.startScene.Visible && g.startScene.Enabled)
             .Tap(10, TestGame.Buttons.A) // Play Defense
             .At(20, () => { startHidden = !g.startScene.Visible && !g.startScene.Enabled; chooseShown = g.choosePlayersScene.Visible && g.choosePlayersScene.Enabled; })
             .Tap(25, TestGame.Buttons.DPadDown) // would move the hidden start menu
             .Tap(40, TestGame.Buttons.A)        // the shown scene's ChoosePlayersMenu joins player 1
             .At(50, () => { startMenuIndex = g.startScene.SelectedMenuIndex; joined = g.player1Enabled; })
             .Play();
            Assert.True(othersHidden);
            Assert.True(startHidden && chooseShown);
            Assert.Equal(0, startMenuIndex);
            Assert.True(joined);
        }

        // Guards Sprite: the bounds are the frame, scaled and centred on the position, kept up by Update; collision is their overlap.
        [Fact]
        public void SpriteBoundsFollowItAndCollide()
        {
            var g = new TestGame(false);
            Rectangle bounds = Rectangle.Empty;
            bool hitsWhereItIs = false, hitsWhereItWas = true;
            g.At(5, () =>
            {
                Texture2D noTexture = null;
                var bullet = new BulletBasic(g, ref noTexture);
                bullet.ReInit(new Vector2(10, 0), new Vector2(100, 100), 0f, false, 1f, PlayerIndex.One); // plain shot: frame 16x25
                bullet.spriteScale = 2f;
                bullet.Update(new GameTime()); // moves to (110, 100)
                bounds = bullet.GetBounds();
                hitsWhereItIs = bullet.CheckCollision(new Rectangle(120, 120, 10, 10));
                hitsWhereItWas = bullet.CheckCollision(new Rectangle(84, 75, 8, 8));
            }).Play();
            Assert.Equal(new Rectangle(94, 75, 32, 50), bounds);
            Assert.True(hitsWhereItIs);
            Assert.False(hitsWhereItWas);
        }

        // Guards the money panel: a negative amount is drawn, with its sign after the "$", where
        // DrawInt32 draws it.
        [Fact]
        public void NegativeMoneyIsDrawnWithItsSign()
        {
            var g = new TestGame();
            float penX = -1f, signedWidth = 0f;
            g.At(10, () =>
            {
                g.gameType = (int)GameType.Defense;
                g.player1Enabled = true;
                g.actionScene.ReInit();
                g.ShowScene(g.actionScene);
            })
             .At(30, () => ((PlayerManager)g.Services.GetService(typeof(PlayerManager))).GetPlayer(PlayerIndex.One).money = -305f)
             .At(40, () =>
             {
                 SpriteFont font = g.Content.Load<SpriteFont>("score");
                 var batch = new SpriteBatch(g.GraphicsDevice);
                 batch.Begin();
                 penX = batch.DrawInt32(font, -305, Vector2.Zero, Color.White, true, false).X;
                 batch.End();
                 signedWidth = "$-305".Sum(c => font.MeasureString(c.ToString()).X);
             }).Play();
            Assert.Equal(signedWidth, penX, 3);
        }

        // Guards SoundHelper: a sound is skipped while its cooldown runs (Game1 ticks it) and reloads it when it plays; an unloaded sound plays nothing.
        [Fact]
        public void SoundWaitsForItsCooldown()
        {
            var g = new TestGame(false);
            int afterPlay = -1, afterRepeat = -1, afterWait = -1;
            g.At(5, () => { SoundHelper.PlaySound(g.soundEngine[25], 1f); afterPlay = g.soundEngine[25].curCooldown; }) // the laser, cooldown 5
             .At(6, () => { SoundHelper.PlaySound(g.soundEngine[25], 1f); afterRepeat = g.soundEngine[25].curCooldown; })
             .At(10, () => { SoundHelper.PlaySound(g.soundEngine[25], 1f); afterWait = g.soundEngine[25].curCooldown; })
             .At(11, () => SoundHelper.PlaySound(g.soundEngine[14], 1f)) // never loaded
             .Play();
            Assert.Equal(5, afterPlay);
            Assert.Equal(4, afterRepeat);
            Assert.Equal(5, afterWait);
        }

        // Guards the game type: the mode chosen in the start menu reaches the rule that ends that mode's game (Defense: the bunker falls; Survival: no player is left).
        [Fact]
        public void EachModeEndsByItsOwnRule()
        {
            Guide.IsTrialMode = false;
            try
            {
                Assert.Equal((0, true), PlayUntil(false, g => ((Bunker)g.Services.GetService(typeof(Bunker))).life = 0));
                Assert.Equal((1, true), PlayUntil(true, g =>
                {
                    foreach (PlayerIndex p in new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four })
                    {
                        ((PlayerManager)g.Services.GetService(typeof(PlayerManager))).GetPlayer(p).exists = false;
                    }
                }));
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        /// <summary>
        /// Starts a one-player game of the chosen mode through the menus, applies the loss and
        /// returns the game type and whether the game is over.
        /// </summary>
        static (int, bool) PlayUntil(bool survival, Action<TestGame> loss)
        {
            var g = new TestGame();
            int gameType = -1;
            bool inAction = false, over = false;
            if (survival)
            {
                g.Tap(5, TestGame.Buttons.DPadDown);
            }
            g.Tap(15, TestGame.Buttons.A)  // Play Defense / Play Survival
             .Tap(30, TestGame.Buttons.A)  // join player 1
             .Tap(45, TestGame.Buttons.A)  // go on to the skill level
             .Tap(70, TestGame.Buttons.A)  // skill chosen: help
             .Tap(95, TestGame.Buttons.A)  // help page 2
             .Tap(120, TestGame.Buttons.A) // story
             .Tap(145, TestGame.Buttons.A) // the game starts
             .At(160, () => { inAction = g.activeScene == g.actionScene && !g.actionScene.GameOver; loss(g); })
             .At(165, () => { gameType = g.gameType; over = g.actionScene.GameOver; })
             .Play();
            Assert.True(inAction);
            return (gameType, over);
        }

        // Guards the error screen: after a game fails, Program runs ExceptionGame, which writes the exception to log.txt and stays until Escape.
        [Fact]
        public void FailedGameShowsErrorScreen()
        {
            File.Delete("log.txt");
            bool done = false, escapePressed = false, forcedQuit = false;
            var player = new Thread(() =>
            {
                // The error screen writes log.txt as it opens; a second later the player presses Escape.
                DateTime start = DateTime.Now;
                while (!done && !File.Exists("log.txt") && DateTime.Now - start < TimeSpan.FromSeconds(60)) Thread.Sleep(50);
                Thread.Sleep(1000);
                start = DateTime.Now;
                while (!done)
                {
                    if (DateTime.Now - start > TimeSpan.FromSeconds(30))
                    {
                        forcedQuit = true;
                        PushEvent(0x100, 0); // SDL_QUIT, so a broken screen fails the test instead of hanging it
                    }
                    escapePressed = true;
                    PushEvent(0x300, 27); // Escape down
                    Thread.Sleep(300);
                }
            });
            player.Start();
            try
            {
                Program.Run<CrashingGame>();
            }
            finally
            {
                done = true;
                player.Join();
                PushEvent(0x301, 27);
                ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }
            Assert.True(escapePressed && !forcedQuit);
            Assert.Contains("InvalidOperationException: crash for the error screen", File.ReadAllText("log.txt"));
        }

        /// <summary>The real game, failing in its first update.</summary>
        public class CrashingGame : TestGame
        {
            public CrashingGame() : base(false) { }

            protected override void Update(GameTime gameTime)
            {
                throw new InvalidOperationException("crash for the error screen");
            }
        }

        static void PushEvent(uint type, int sym)
        {
            // SDL_Event: type at 0; for key events state at 12 and keysym.sym at 20.
            byte[] ev = new byte[56];
            BitConverter.GetBytes(type).CopyTo(ev, 0);
            ev[12] = (byte)(type == 0x300 ? 1 : 0);
            BitConverter.GetBytes(sym).CopyTo(ev, 20);
            SDL_PushEvent(ev);
        }

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);
    }
}
