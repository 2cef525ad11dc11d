/*
 * Stores one boolean, mirroring GameP2PScoreManager.Enabled, in a config section named Game_P2P
 * that defaults to true. Gather copies the manager's current flag into the stored item, and Apply
 * copies the item back to the manager. P2PEnabled reads and writes only the item, so a change
 * reaches the manager only after Apply.
 */
using Quasar.GameUtils.Config;

namespace AvatarPanic.Scores
{
    public class GameP2PConfig : ConfigSection
    {
        private const string GAME_P2P = "Game_P2P";
        private const string P2P_SCORES_ENABLED = "P2P_Scores_Enabled";


        public bool P2PEnabled
        {
            get
            {
                return GetItem<bool>(P2P_SCORES_ENABLED).Value;
            }
            set
            {
                GetItem<bool>(P2P_SCORES_ENABLED).Value = value;
            }
        }


        public GameP2PConfig()
            : base(GAME_P2P)
        {
            AddItem(ConfigParameter.CreateBoolParameter(P2P_SCORES_ENABLED, true));
        }


        protected override void Gather()
        {
            GetItem<bool>(P2P_SCORES_ENABLED).Value = GameP2PScoreManager.Enabled;
        }

        public override void Apply()
        {
            GameP2PScoreManager.Enabled = GetItem<bool>(P2P_SCORES_ENABLED).Value;
        }
    }
}
