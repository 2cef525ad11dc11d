/*
 * Entry point: creates the XNA host game, initializes the XBLIG platform interface with it, and
 * only then runs AvatarPanicGame inside that host, so the platform interface is ready before the
 * game starts.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Global;
using Quasar.GUI;
using Quasar.Language;
using Quasar.Elements;
using Quasar.Input;

using AvatarPanic.Template;
using AvatarPanic.Items.Game;

using GameUtils = Quasar.GameUtils;

namespace AvatarPanic
{
    static class Program
    {
        static void Main(string[] args)
        {
            // Create the XNA game
            Quasar.Global.XNAGame xnaGame = new Quasar.Global.SimpleXNAGame(1920, 1080, true, true, true, false);

            // Init platform interface
            GameUtils.XBLIG.Game.XBLIGPlatformInterface.Init(xnaGame);

            // Run the quasar game
            xnaGame.Run(new AvatarPanicGame());
        }
    }
}
