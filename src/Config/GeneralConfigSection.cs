using Quasar.GameUtils.Config;
using Quasar.Input;

namespace AvatarPanic.Config
{
    /// <summary>
    /// Config entry for the general options, stored under "General": whether the high-score
    /// warning was already shown (off by default) and whether vibration is enabled (on by default).
    /// </summary>
    public class GeneralConfigSection : ConfigSection
    {
        private const string GENERAL = "General";
        private const string HIGH_SCORES_WARNING_SHOWN = "High_Scores_Warning_Shown";
        private const string VIBRATION_ENABLED = "Vibration_Enabled";

        public bool HighScoresWarningShown
        {
            get
            {
                return GetItem<bool>(HIGH_SCORES_WARNING_SHOWN).Value;
            }
            set
            {
                GetItem<bool>(HIGH_SCORES_WARNING_SHOWN).Value = value;
            }
        }

        public bool VibrationEnabled
        {
            get
            {
                return GetItem<bool>(VIBRATION_ENABLED).Value;
            }
            set
            {
                GetItem<bool>(VIBRATION_ENABLED).Value = value;
            }
        }

        public GeneralConfigSection()
            : base(GENERAL)
        {
            AddItem(ConfigParameter.CreateBoolParameter(HIGH_SCORES_WARNING_SHOWN, false));
            AddItem(ConfigParameter.CreateBoolParameter(VIBRATION_ENABLED, true));
        }

        protected override void Gather()
        {
            // Gather copies the live gamepad setting into the entry; Apply pushes it back.
            VibrationEnabled = Gamepad.VibrationEnabled;
        }

        public override void Apply()
        {
            Gamepad.VibrationEnabled = VibrationEnabled;
        }
    }
}
