// Stand-in for Microsoft.Xna.Framework.GamerServices: Xbox LIVE sign-in, rich presence and the
// licence, which MonoGame does not have and which are not rebuilt here. Nobody is ever signed in,
// no sign-in event fires, and the game is always a trial: only a test's own call
// (Guide.MarkBoughtForTests) marks it bought.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool bought;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode || !bought; }
        }

        /// <summary>No system overlay is ever shown here.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>There is no marketplace: nothing opens and nothing is sold.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>For tests only: plays the game behind the licence check as if it were bought.</summary>
        internal static void MarkBoughtForTests(bool isBought)
        {
            bought = isBought;
        }
    }

    public enum GamerPresenceMode
    {
        AtMenu,
        SinglePlayer,
        Multiplayer,
        PuzzleMode,
        FreePlay
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerProfile
    {
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedIn; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        private readonly GamerPresence presence = new GamerPresence();

        private SignedInGamer()
        {
        }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPresence Presence
        {
            get { return presence; }
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
    }

    /// <summary>The pads' signed-in gamers: always empty, so every pad answers null.</summary>
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        private readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SignedInEventArgs : EventArgs
    {
    }

    public class SignedOutEventArgs : EventArgs
    {
    }

    /// <summary>Stands in for the component that pumped the LIVE services; there are none to pump.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
