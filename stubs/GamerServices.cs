// A plain stand-in for XNA's Xbox Live GamerServices (Microsoft.Xna.Framework.GamerServices),
// the billing and sign-in service, which MonoGame does not have. It holds only what the game
// calls. Nobody is ever signed in and nothing is ever bought: the game stays in trial mode, no
// Guide overlay ever opens, and the marketplace cannot be reached.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Stands in for the Xbox Live Guide.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True: the game is unpaid. Only a test's own call sets it false (to play the paid game);
        /// no code of the game sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// False: no Guide overlay is ever open.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Always throws, because nobody is signed in to a Live account.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No gamer is signed in to a Live account.");
        }
    }

    /// <summary>
    /// Stands in for the component that ran the Live services; it does nothing.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
