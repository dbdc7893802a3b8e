using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolnoVo.Tests
{
    /// <summary>
    /// The real Game1, run by its own loop (so SDL events are pumped as in play), with a script of
    /// actions at given update numbers; it exits after the last one. Input comes from a virtual
    /// SDL gamepad (player 1) and from key events pushed into SDL's queue.
    /// </summary>
    public class TestGame : Game1
    {
        readonly List<KeyValuePair<int, Action>> script = new List<KeyValuePair<int, Action>>();
        IntPtr pad;
        int lastFrame;
        public int Frame;

        public TestGame(bool withPad = true)
        {
            // MonoGame shuts OpenAL down with a game and only starts it again from this state.
            typeof(SoundEffect).GetField("_systemState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            IsFixedTimeStep = false;
            if (withPad)
            {
                pad = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            }
        }

        /// <summary>Runs action at update number frame.</summary>
        public TestGame At(int frame, Action action)
        {
            script.Add(new KeyValuePair<int, Action>(frame, action));
            lastFrame = Math.Max(lastFrame, frame);
            return this;
        }

        /// <summary>Holds a pad button from frame for 5 updates, then lets it go.</summary>
        public TestGame Tap(int frame, Buttons button)
        {
            At(frame, () => SetButton(button, true));
            return At(frame + 5, () => SetButton(button, false));
        }

        /// <summary>Presses a key at frame and lets it go 5 updates later (Game1 acts on release).</summary>
        public TestGame Key(int frame, int sdlKey)
        {
            At(frame, () => PushKey(0x300, sdlKey));
            return At(frame + 5, () => PushKey(0x301, sdlKey));
        }

        public void SetButton(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(pad, (int)button, (byte)(down ? 1 : 0));
        }

        public void SetAxis(int axis, short value)
        {
            SDL_JoystickSetVirtualAxis(pad, axis, value);
        }

        /// <summary>
        /// Runs the game to the end of its script, then disposes it. MonoGame would delete its GL
        /// context only when the next game draws, after SDL has shut down, and crash, so the
        /// context is dropped from that list as ExceptionGame does.
        /// </summary>
        public void Play()
        {
            try
            {
                using (this)
                {
                    Run();
                }
            }
            finally
            {
                ((IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            Frame++;
            foreach (KeyValuePair<int, Action> step in script)
            {
                if (step.Key == Frame)
                {
                    step.Value();
                }
            }
            base.Update(gameTime);
            if (Frame >= lastFrame)
            {
                Exit();
            }
        }

        public const int KeyEnter = 13, KeyEscape = 27, KeyTab = 9;

        /// <summary>SDL's game-controller button numbers (../shared/PLATFORM.md).</summary>
        public enum Buttons { A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10, DPadUp = 11, DPadDown = 12 }

        static void PushKey(uint type, int sym)
        {
            // SDL_KeyboardEvent inside the 56-byte SDL_Event: type at 0, state at 12, keysym.sym at 20.
            byte[] ev = new byte[56];
            BitConverter.GetBytes(type).CopyTo(ev, 0);
            ev[12] = (byte)(type == 0x300 ? 1 : 0);
            BitConverter.GetBytes(sym).CopyTo(ev, 20);
            SDL_PushEvent(ev);
        }

        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern int SDL_PushEvent(byte[] sdlEvent);
    }
}
