// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame does not have: a
// store that always answers unpaid and a message service that only keeps the text it is given.
// It reaches no store, account or network.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The platform guide: trial state, the store prompt and the message composer.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// True until a test sets it false; nothing in the game or its start sets it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// The store stand-in has no purchases, so the game is a trial unless a test says otherwise.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// How often the store prompt was opened.
        /// </summary>
        public static int MarketplaceShown { get; private set; }

        /// <summary>
        /// Opens the store prompt; no purchase can be made here, so the trial stays.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceShown++;
            Console.WriteLine("Store stand-in: no purchase can be made here; the game stays a trial.");
        }

        /// <summary>
        /// The message service is always reachable.
        /// </summary>
        public static bool CanComposeMessage
        {
            get { return true; }
        }

        /// <summary>
        /// The last text handed to the message composer, or null.
        /// </summary>
        public static string ComposedMessage { get; private set; }

        public static void ShowComposeMessage(PlayerIndex player, string text)
        {
            ComposedMessage = text;
            Console.WriteLine("Message stand-in: " + text);
        }
    }
}
