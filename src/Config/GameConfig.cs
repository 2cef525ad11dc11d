/*
 * Keeps the game's settings in one static instance, created in the static constructor, with the
 * ConfigFile base given config.xml and Config. The constructor registers a general section and a
 * peer-to-peer section through AddItem. The static properties forward to those two sections, so
 * callers never need to hold the instance. The property setters do not call Save, so a change is
 * written only through SaveConfig or HighScoresWarningIsShown.
 */
using Quasar.GameUtils.Config;
using AvatarPanic.Scores;
using Quasar.GameUtils.Player;

namespace AvatarPanic.Config
{
    class GameConfig : ConfigFile
    {
        private static GameConfig instance;

        public static GameConfig Instance
        {
            get { return instance; }
        }

        static GameConfig()
        {
            instance = new GameConfig();
        }


        GeneralConfigSection generalConfig;

        GameP2PConfig p2pConfig;

        public GameConfig()
            :base("config.xml", "Config")
        {
            generalConfig = new GeneralConfigSection();
            AddItem(generalConfig);

            p2pConfig = new GameP2PConfig();
            AddItem(p2pConfig);
        }

        public static bool HighScoresWarningShown
        {
            get{ return instance.generalConfig.HighScoresWarningShown; }
            set { instance.generalConfig.HighScoresWarningShown = value; }
        }

        public static bool VibrationEnabled
        {
            get { return instance.generalConfig.VibrationEnabled; }
            set { instance.generalConfig.VibrationEnabled = value; }
        }



        public static bool P2PEnabled
        {
            get { return instance.p2pConfig.P2PEnabled; }
            set { instance.p2pConfig.P2PEnabled = value; }
        }

        /// <summary>
        /// Sets the flag and saves straight away, so recording the warning needs no separate
        /// SaveConfig call.
        /// </summary>
        public static void HighScoresWarningIsShown()
        {
            HighScoresWarningShown = true;
            instance.Save();   
        }

        public static void SaveConfig()
        {
            instance.Save();
   
        }

        public static void LoadConfig()
        {
            instance.Load();
            
        }

        protected override void Gather()
        {
            base.Gather();
            
        }

        public override void Apply()
        {
            base.Apply();

           
        }
    }
}
