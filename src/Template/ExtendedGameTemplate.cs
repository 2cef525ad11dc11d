/*
 * Supplies this game's look for the shared GUI: fonts, HUD colours, button size, menu sounds and
 * the two named group layouts, and it chooses which visual element wraps each control. Fonts are
 * looked up in BitmapFontManager on first access and then cached in static fields. The constructor
 * registers the MainMenuGroup and MainGroup configurations. CreateGroupControl then wraps
 * selectors and buttons as menu items in MainMenuGroup and as settings items in every other group,
 * and leaves any other control type to the base template.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.Audios;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Config;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Template.Controls;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.Global;
using AvatarPanic.Scores;
using AvatarPanic.Template.Controls;

namespace AvatarPanic.Template
{
    class ExtendedGameTemplate : GameTemplate
    {
        public static BitmapFont MenuFont
        {
            get
            {
                // The ??= pattern looks the font up once; later calls return the cached instance.
                return menuFont ?? (menuFont = BitmapFontManager.Fonts["Negotiate"]);
            }
        }

        public static BitmapFont HUDFont
        {
            get
            {
                return hudFont ?? (hudFont = BitmapFontManager.Fonts["HUD"]);
            }
        }

        public static BitmapFont NoBorderHUDFont
        {
            get
            {
                return noBorderHudFont ?? (noBorderHudFont = BitmapFontManager.Fonts["HUD_NoBorder"]);
            }
        }

        /// <summary>
        /// Layout template name, passed when sections build their layouts, as PlayerSelectSection
        /// does.
        /// </summary>
        public static string Template = "Game";

        private static BitmapFont menuFont = null;
        private static BitmapFont hudFont = null;
        private static BitmapFont noBorderHudFont = null;

        public static Vector3 HUDTitleColor = GameMath.RGBToVector(200, 20, 20);
        public static Vector3 HUDChangedColor = GameMath.RGBToVector(200, 200, 20);
        public static Vector3 HUDColor = GameMath.RGBToVector(255, 255, 255);

        public override Vector2 GetButtonSize(Button button)
        {
            // Every button gets 420 by 64, whatever its content.
            return new Vector2(420, 64);
        }

        public ExtendedGameTemplate()
            : base()
        {
            // Menu rectangle adjustments
            HUDRectangleMargins[3] = 17;
            
            HUDRectanglePatternSize[0] = 128;
            HUDRectanglePatternSize[1] = 128;

            interactionAudio = new PooledAudio(SoundEffectManager.SoundEffects[interactAudioName], 3);
            selectorAudio = new PooledAudio(SoundEffectManager.SoundEffects[selectorAudioName], 5);
            cancelAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuBack"], 3);
            moveAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuMove"], 3);

            DialogTitleColor = GameMath.RGBToVector(255, 186, 20);
            DialogTitleColorDisabled = GameMath.RGBToVector(60, 205, 60);

            // MainMenu steup
            GroupConfiguration gc = new GroupConfiguration();
            gc.Loop = true;
            gc.NavigateMode = GroupNavigateMode.Stop;
            // Places the main menu an eighth of the pseudo back-buffer height down, for example 90
            // for a height of 720.
            gc.Position = new Vector2(0, Camera2D.PseudoBackBufferHeight * 0.125f);
            gc.Margin = 0;
            gc.HorizontalMode = GroupHorizontalLayoutMode.Center;
            GroupConfigurationManager.Config.AddConfig("MainMenuGroup", gc);

            gc = new GroupConfiguration();
            gc.Loop = true;
            gc.NavigateMode = GroupNavigateMode.Stop;
            gc.Margin = 10;
            GroupConfigurationManager.Config.AddConfig("MainGroup", gc);
        }

        public override GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            switch (group.Id)
            {
                case "MainMenuGroup":
                    switch (control.ControlType)
                    {
                        case "Selector":
                            return new MenuSelectorItem((Selector)control);
                        case "Button":
                            return new MenuButtonItem((Button)control);
                    }
                    // A MainMenuGroup control that is neither a selector nor a button falls
                    // through to base.CreateGroupControl.
                    break;
                default:
                    switch (control.ControlType)
                    {
                        case "Selector":
                            return new SettingsSelectorItem((Selector)control);
                        case "Button":
                            return new SettingsButtonItem((Button)control);
                    }
                    break;
            }

            return base.CreateGroupControl(control, group);
        }

        public override DialogNode CreateDialog(Layout layout)
        {
            return new GameDialogNode(layout.ActiveDialog);
        }

        public override GroupNode CreateGroup(Group group)
        {
            return base.CreateGroup(group);
        }

        protected override void CreateElement(Layout layout, LayoutElement element)
        {
            // Each layout element gets a LayoutTitle child.
            element.addChild(new LayoutTitle(layout));
        }

        public override Element CreateControl(Control control)
        {
            switch (control.ControlType)
            {
                // StageLoader controls get no visual element.
                case "StageLoader":                    
                    return null;
                 case "HighScores":
                    return new ProHighScoresNode((ProHighScores)control);
                // The template's OnControlCancelled is hooked to the control's OnCancelled before
                // the control is wrapped.
                case "PlayerSelect":
                    ((PlayerSelect)control).OnCancelled += OnControlCancelled;
                    return new PlayerSelectItem((PlayerSelect)control);
            }

            return base.CreateControl(control);
        }
    }
}
