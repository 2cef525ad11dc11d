/*
 * Fills the shared how-to-play section, set up with the extended game template, with eleven
 * translated pages keyed "0" to "10", then calls OnChange.
 */
using Quasar;
using Quasar.GameUtils.Sections;
using Quasar.Language;
using AvatarPanic.Template;

namespace AvatarPanic.Sections {
    class HowToPlaySection : Quasar.GameUtils.Sections.HowToPlaySection {

        public HowToPlaySection(int previousSectionId) : base(previousSectionId, ExtendedGameTemplate.Template){
            // Each page pairs its translated text with its index as a key string.
            howToPlay.AddItem("HOW_TO_PLAY_0".Translate(), "0");
            howToPlay.AddItem("HOW_TO_PLAY_1".Translate(), "1");
            howToPlay.AddItem("HOW_TO_PLAY_2".Translate(), "2");
            howToPlay.AddItem("HOW_TO_PLAY_3".Translate(), "3");
            howToPlay.AddItem("HOW_TO_PLAY_4".Translate(), "4");
            howToPlay.AddItem("HOW_TO_PLAY_5".Translate(), "5");
            howToPlay.AddItem("HOW_TO_PLAY_6".Translate(), "6");
            howToPlay.AddItem("HOW_TO_PLAY_7".Translate(), "7");
            howToPlay.AddItem("HOW_TO_PLAY_8".Translate(), "8");
            howToPlay.AddItem("HOW_TO_PLAY_9".Translate(), "9");
            howToPlay.AddItem("HOW_TO_PLAY_10".Translate(), "10");
            // Called only after every page has been added.
            OnChange();
        }
    }
}
