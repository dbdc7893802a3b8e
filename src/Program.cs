/*
 * Starts the game; without a debugger attached, any exception from creating or running it is
 * caught and handed to an ExceptionGame, which is run in its place.
 */
using System;
using Microsoft.Xna.Framework;

namespace SolnoVo {
    static class Program {
        static void Main(string[] args) {
            Run<Game1>();
        }

        /// <summary>
        /// Runs a game. 
        /// </summary>
        /// <typeparam name="T">the type of game to run</typeparam>
        public static void Run<T>() where T : Game, new() {
            // Left uncaught here so the debugger stops where the exception was thrown.
            if (System.Diagnostics.Debugger.IsAttached) {
                using (var g = new T()) {
                    g.Run();
                }
                return;
            }

            try {
                using (var g = new T()) {
                    g.Run();
                }
            }
            catch (Exception ex) {
                using (var g = new ExceptionGame(ex)) {
                    g.Run();
                }
            }
        }
    }
}
