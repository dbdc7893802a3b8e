using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Xunit;

namespace SolnoVo.Tests
{
    /// <summary>
    /// The way from the start menu into play and back, driven through Game1's own input handling
    /// and the choose-players menu, and player 1's keyboard play next to the pads.
    /// </summary>
    public class NewGameTests
    {
        const int KeyD = 100; // SDL's key code for 'd'

        /// <summary>
        /// From the start menu's highlighted entry on pad 1: choose players (player 1 joins with
        /// A, a second A goes on), skill level (down once per step from Normal), two help pages,
        /// story, into play; 30 updates apart, past each scene switch's 20-update block.
        /// Returns the update at which the action scene has been shown.
        /// </summary>
        static int NewGameOnPad(TestGame g, int start, int skillSteps)
        {
            g.Tap(start, TestGame.Buttons.A).Tap(start + 30, TestGame.Buttons.A).Tap(start + 60, TestGame.Buttons.A);
            for (int i = 0; i < skillSteps; i++)
            {
                g.Tap(start + 70 + 10 * i, TestGame.Buttons.DPadDown);
            }
            g.Tap(start + 100, TestGame.Buttons.A).Tap(start + 130, TestGame.Buttons.A).Tap(start + 160, TestGame.Buttons.A);
            g.Tap(start + 190, TestGame.Buttons.A);
            return start + 190;
        }

        static PlayerManager Players(TestGame g)
        {
            return (PlayerManager)g.Services.GetService(typeof(PlayerManager));
        }

        // Guards the new-game chain: start menu, choose players, skill level, help, story lead
        // into play with the chosen player existing and the chosen skill (ReInit on every skill).
        [Fact]
        public void NewGameReachesPlayWithChosenPlayersAndSkill()
        {
            var g = new TestGame();
            bool inAction = false, p1 = false, p2 = true, over = true;
            int skill = -1, gameType = -1;
            int played = NewGameOnPad(g, 10, 1);
            g.At(played + 30, () =>
            {
                inAction = g.activeScene == g.actionScene;
                p1 = Players(g).GetPlayer(PlayerIndex.One).exists;
                p2 = Players(g).GetPlayer(PlayerIndex.Two).exists;
                over = g.actionScene.GameOver;
                skill = g.skillLevel;
                gameType = g.gameType;
            }).Play();
            Assert.True(inAction);
            Assert.True(p1);
            Assert.False(p2);
            Assert.False(over);
            Assert.Equal(2, skill);
            Assert.Equal((int)GameType.Defense, gameType);
        }

        // Guards game over and the next game: Start after a lost game returns to the start menu,
        // and the next game starts afresh: only the players chosen for it (player 2 played the
        // first game and left), the round where the first game stood at the same point, a whole
        // bunker.
        [Fact]
        public void GameOverReturnsToStartAndNextGameStartsFresh()
        {
            var g = new TestGame();
            IntPtr pad2 = IntPtr.Zero;
            bool firstP2 = false, atStart = false, inAction = false, p1 = false, p2 = true, over = true;
            int round = -1, firstRound = -2;
            float life = -1, fullLife = 0;
            Bunker bunker = null;
            RoundManager rm = null;
            g.At(2, () => pad2 = VirtualPad.Attach());
            // Game 1: players 1 and 2 (A on pad 2 joins player 2).
            int played = NewGameOnPad(g, 10, 0);
            g.At(25, () => VirtualPad.SetButton(pad2, TestGame.Buttons.A, true))
             .At(30, () => VirtualPad.SetButton(pad2, TestGame.Buttons.A, false));
            g.At(played + 30, () =>
            {
                bunker = (Bunker)g.Services.GetService(typeof(Bunker));
                rm = (RoundManager)g.Services.GetService(typeof(RoundManager));
                firstP2 = Players(g).GetPlayer(PlayerIndex.Two).exists;
                fullLife = bunker.life;
                firstRound = rm.roundNum;
                rm.roundNum = 7;
                bunker.life = 0; // Defense is lost when the bunker falls.
            });
            g.Tap(played + 60, TestGame.Buttons.Start);
            g.At(played + 90, () => atStart = g.activeScene == g.startScene);
            // Game 2: player 2 leaves with B on pad 2 in choose players; player 1 is still in.
            int start2 = played + 100;
            g.Tap(start2, TestGame.Buttons.A)
             .At(start2 + 15, () => VirtualPad.SetButton(pad2, TestGame.Buttons.B, true))
             .At(start2 + 20, () => VirtualPad.SetButton(pad2, TestGame.Buttons.B, false))
             .Tap(start2 + 60, TestGame.Buttons.A);
            g.Tap(start2 + 100, TestGame.Buttons.A).Tap(start2 + 130, TestGame.Buttons.A).Tap(start2 + 160, TestGame.Buttons.A).Tap(start2 + 190, TestGame.Buttons.A);
            g.At(start2 + 220, () =>
            {
                inAction = g.activeScene == g.actionScene;
                p1 = Players(g).GetPlayer(PlayerIndex.One).exists;
                p2 = Players(g).GetPlayer(PlayerIndex.Two).exists;
                over = g.actionScene.GameOver;
                round = rm.roundNum;
                life = bunker.life;
            }).Play();
            Assert.True(firstP2);
            Assert.True(atStart);
            Assert.True(inAction);
            Assert.True(p1);
            Assert.False(p2);
            Assert.False(over);
            Assert.Equal(firstRound, round);
            Assert.Equal(fullLife, life);
        }

        // Guards Change Players in a running game: from the pause menu, player 2 joins with A on
        // pad 2 and is in the game once it is resumed; the same way with B, player 2 leaves it.
        [Fact]
        public void ChangePlayersInPlayReachesTheRunningGame()
        {
            var g = new TestGame();
            IntPtr pad2 = IntPtr.Zero;
            bool joined = false, left = true, paused = true;
            g.At(2, () => pad2 = VirtualPad.Attach());
            int played = NewGameOnPad(g, 10, 0);
            // Pause (Start), down to "Change Players", A; pad 2's button; Start to the skill
            // level, A back to the paused game, up to "Resume Game", A.
            for (int i = 0; i < 2; i++)
            {
                int at = played + 80 + 200 * i;
                TestGame.Buttons pad2Button = i == 0 ? TestGame.Buttons.A : TestGame.Buttons.B;
                g.Tap(at, TestGame.Buttons.Start).Tap(at + 20, TestGame.Buttons.DPadDown).Tap(at + 40, TestGame.Buttons.A)
                 .At(at + 70, () => VirtualPad.SetButton(pad2, pad2Button, true))
                 .At(at + 75, () => VirtualPad.SetButton(pad2, pad2Button, false))
                 .Tap(at + 100, TestGame.Buttons.Start).Tap(at + 130, TestGame.Buttons.A)
                 .Tap(at + 160, TestGame.Buttons.DPadUp).Tap(at + 180, TestGame.Buttons.A);
            }
            g.At(played + 275, () =>
            {
                joined = Players(g).GetPlayer(PlayerIndex.Two).exists;
                paused = g.actionScene.Paused;
            });
            g.At(played + 475, () => left = Players(g).GetPlayer(PlayerIndex.Two).exists).Play();
            Assert.False(paused);
            Assert.True(joined);
            Assert.False(left);
        }

        // Guards player 1 on keyboard and mouse: with no pad, Enter goes through the whole chain,
        // play is not paused for "Controller 1 disconnected", and D moves player 1.
        [Fact]
        public void KeyboardPlayer1PlaysWithoutPad()
        {
            var g = new TestGame(false);
            for (int f = 10; f <= 190; f += 30)
            {
                g.Key(f, TestGame.KeyEnter);
            }
            bool inAction = false, paused = true;
            int disconnected = 0;
            float x0 = 0, x1 = 0;
            // In play from update 195; pauseDelay holds off the controller check until 255.
            g.At(270, () => x0 = Players(g).GetPlayer(PlayerIndex.One).position.X)
             .Key(271, KeyD)
             .At(290, () =>
             {
                 inAction = g.activeScene == g.actionScene;
                 paused = g.actionScene.Paused;
                 disconnected = ControllerDisconnected(g);
                 x1 = Players(g).GetPlayer(PlayerIndex.One).position.X;
             }).Play();
            Assert.True(inAction);
            Assert.False(paused);
            Assert.Equal(-1, disconnected);
            Assert.True(x1 > x0, "player 1 did not move right on D: " + x0 + " -> " + x1);
        }

        // Guards the other side of the same check: pad 1 in use by player 1 and then lost pauses
        // the game, and "Controller 1 disconnected" still shows some updates later.
        [Fact]
        public void LosingPad1InPlayPauses()
        {
            var g = new TestGame();
            bool pausedBefore = true, paused = false;
            int disconnected = 0;
            int played = NewGameOnPad(g, 10, 0);
            g.At(played + 80, () => pausedBefore = g.actionScene.Paused)
             .At(played + 81, () => VirtualPad.DetachAll())
             .At(played + 90, () =>
             {
                 paused = g.actionScene.Paused;
                 disconnected = ControllerDisconnected(g);
             }).Play();
            Assert.False(pausedBefore);
            Assert.True(paused);
            Assert.Equal(1, disconnected);
        }

        static int ControllerDisconnected(Game1 g)
        {
            return (int)typeof(Game1).GetField("controllerDisconnected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
        }

        /// <summary>Further virtual SDL pads, and losing them (../shared/PLATFORM.md).</summary>
        static class VirtualPad
        {
            const string Sdl = "libSDL2-2.0.so.0";
            [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
            [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
            [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
            [DllImport(Sdl)] static extern int SDL_NumJoysticks();
            [DllImport(Sdl)] static extern bool SDL_JoystickIsVirtual(int index);
            [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int index);

            public static IntPtr Attach()
            {
                return SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            }

            public static void SetButton(IntPtr pad, TestGame.Buttons button, bool down)
            {
                SDL_JoystickSetVirtualButton(pad, (int)button, (byte)(down ? 1 : 0));
            }

            public static void DetachAll()
            {
                for (int i = SDL_NumJoysticks() - 1; i >= 0; i--)
                {
                    if (SDL_JoystickIsVirtual(i))
                    {
                        SDL_JoystickDetachVirtual(i);
                    }
                }
            }
        }
    }
}
