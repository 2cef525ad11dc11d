/*
 * Shows the settings menu, with four selectors for sound volume, music volume, vibration and P2P
 * scores in one group, plus OK and Back hints. Volume changes take effect as soon as a selector
 * changes. Vibration and P2P are only committed, and the config saved, when the section is left.
 * Every way out, whether cancelling the group, cancelling the layout or interacting with any
 * selector, goes through GoBack, which moves to the Extras section.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quasar.Meshes;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar;
using Quasar.Global;
using Quasar.Language;

namespace AvatarPanic.Sections
{
    internal class SettingsSection : Quasar.GameUtils.Sections.GUISection
    {
        public const int ID = (int)Sections.Settings;

        private Selector audioSelector;
        private Selector musicSelector;
        private Selector vibrationSelector;
        private Selector p2pSelector;

        public SettingsSection()
            : base(ID, new Layout("", LanguageManager.Texts["SETTINGS_TITLE"], AvatarPanic.Template.ExtendedGameTemplate.Template))
        {
            Group g = new Group(Layout);
            g.SetId("MainMenuGroup");

            // Add the selectors to the group
            audioSelector = AddSelector(g, "Audio", LanguageExtender.Translate("AUDIO_VOLUME"), false);
            musicSelector = AddSelector(g, "Music", LanguageExtender.Translate("MUSIC_VOLUME"), false);
            vibrationSelector = AddSelector(g, "Vibration", LanguageExtender.Translate("VIBRATION"), true);
            p2pSelector = AddSelector(g, "P2P", LanguageExtender.Translate("P2P_SCORES"), true);

            // Cancel
            g.OnCancel += OnCancel;

            // Add it to the layout
            Layout.AddControl(g);

            // Fill the selectors
            FillVolumes();
            FillVibration();
            FillP2P();

            // Events
            Layout.OnCancel += OnCancel;

            ButtonInstructions ins = new ButtonInstructions(Layout);
            ins.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.ButtonA, LanguageExtender.Translate("OK")));
            ins.Instructions.Add(new KeyValuePair<ButtonInstructions.InstructionsButtons, string>(ButtonInstructions.InstructionsButtons.ButtonB, LanguageExtender.Translate("BACK")));
            Layout.AddControl(ins);
        }

        private void FillVibration()
        {
            // Events
            vibrationSelector.OnInteraction += OnCancel;
            // Gives a test rumble when the setting is switched on; the setting itself is only
            // stored in GoBack.
            vibrationSelector.OnChange += OnVibrationChange;

            // Data
            vibrationSelector.addOption(0, LanguageManager.Texts["OFF"]);
            vibrationSelector.addOption(1, LanguageManager.Texts["ON"]);
            // Option 1 means on and 0 means off, both when reading the config here and when GoBack
            // writes it back.
            vibrationSelector.CurrentOption = Config.GameConfig.VibrationEnabled ? 1 : 0;
        }

        private void FillP2P()
        {
            // Events
            p2pSelector.OnInteraction += OnCancel;

            // Data
            p2pSelector.addOption(0, LanguageManager.Texts["OFF"]);
            p2pSelector.addOption(1, LanguageManager.Texts["ON"]);
            p2pSelector.CurrentOption = Config.GameConfig.P2PEnabled ? 1 : 0;
        }

        private void OnVibrationChange(Selector selectorChanged, int selection, string value)
        {
            // The test rumble only happens when exactly one player index is registered; with none
            // or several, nothing vibrates.
            if (selection == 1 && Quasar.Input.InputManager.PlayerIndices.Count == 1)
            {
                Quasar.Input.Gamepad.Instance(Quasar.Input.InputManager.PlayerIndices[0]).vibrateFor(0.4f, 0.4f, 333);
            }
        }

        private void FillVolumes()
        {
            // Events
            audioSelector.OnInteraction += OnCancel;
            musicSelector.OnInteraction += OnCancel;

            // Data
            for (int i = 0; i <= 10; i++)
            {
                // Option i is labelled i * 10 percent, so options 0 to 10 cover 0% to 100% in 10%
                // steps.
                audioSelector.addOption(i, (i * 10).ToString() + "%");
                musicSelector.addOption(i, (i * 10).ToString() + "%");
            }

            // Converts the stored 0 to 1 volume to the nearest option, for example 0.72 becomes 7.
            // Math.Round rounds halves to even, so 0.25 becomes 2.
            audioSelector.CurrentOption = (int)System.Math.Round(10 * Audio.SoundVolume);
            musicSelector.CurrentOption = (int)System.Math.Round(10 * Audio.MusicVolume);

            audioSelector.OnChange += SetAudioVolume;
            musicSelector.OnChange += SetMusicVolume;
        }

        /// <summary>
        /// Matches the selector interaction event, so interacting with any selector leaves the
        /// section the same way Back does.
        /// </summary>
        private void OnCancel(Quasar.GUI.Controls.GroupControls.Button buttonPressed, PlayerIndex whoPressed)
        {
            GoBack();
        }

        private void SetAudioVolume(Selector selectorChanged, int selection, string value)
        {
            // Reverses that mapping, so option 7 sets volume 0.7.
            Audio.SoundVolume = 0.1f * selection;
        }

        private void SetMusicVolume(Selector selectorChanged, int selection, string value)
        {
            Audio.MusicVolume = 0.1f * selection;
            // The jukebox is refreshed after a music volume change; sound volume changes do not
            // refresh it.
            Quasar.GameUtils.Audio.XACTJukebox.Instance.UpdateVolume();
        }

        private bool OnCancel(Quasar.GUI.Controls.Group g, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        private bool OnCancel(Layout layout, PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        /// <summary>
        /// Reads the current selector positions, so only the values shown at exit are kept; the
        /// config is saved after both are written.
        /// </summary>
        private void GoBack()
        {
            // Save old values
            Quasar.Input.Gamepad.VibrationEnabled = (vibrationSelector.CurrentOption == 1);
            Scores.GameP2PScoreManager.Enabled = (p2pSelector.CurrentOption == 1);
            Config.GameConfig.SaveConfig();

            // Go back
            ((Quasar.GameUtils.Game.BaseGame)Engine.Game).NextGameSectionId = (int)Sections.Extras;
        }

        public override void MainLoop()
        {
            // Presence is set again on every pass of the main loop while this section runs.
            Quasar.GameUtils.Player.Player.SetPresence(Quasar.GameUtils.Game.GamerPresenceMode.MenuSettings);
            base.MainLoop();
        }
    }
}
