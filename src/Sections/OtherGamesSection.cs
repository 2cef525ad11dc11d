/*
 * Fills the shared other-games section with one entry per title. The base receives the section to
 * return to and the game's antialias pass. Each entry pairs a display title with a description
 * translated from a language key, plus the numbers and image keys described below.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.GameUtils.OtherGames;
using Quasar.Items;
using Quasar.Language;
using Quasar.Scenes;

namespace AvatarPanic.Sections
{
    internal class OtherGamesSection : Quasar.GameUtils.OtherGames.OtherGamesSection
    {
        public OtherGamesSection(int previousSectionId)
            : base(previousSectionId, AvatarPanicGame.AntialiasPass)
        {
            // Arguments after the translated description are the month, the year, the price in points,
            // a key ending in _BA and four keys numbered 0 to 3; the keys are resolved by the base
            // class, so a typo surfaces there rather than here.
            otherGames.AddItem("Little Racers", 
                               LanguageExtender.Translate("LITTLE_RACERS_DESCRIPTION"),
                               3, 2009, 240, "LR_BA", 
                               new List<string>{"LR_0", "LR_1","LR_2", "LR_3"});
            // Every entry follows the same pattern: a two-letter or short prefix shared by its _BA
            // key and its four numbered keys.
            otherGames.AddItem("Wool", 
                               LanguageExtender.Translate("WOOL_DESCRIPTION"),
                               11, 2009, 80,"Wool_BA",
                               new List<string>{"Wool_0", "Wool_1","Wool_2", "Wool_3"});
            otherGames.AddItem("MotorHEAT", 
                               LanguageExtender.Translate("MOTORHEAT_DESCRIPTION"),
                               2, 2010, 80,"MH_BA",
                               new List<string>{"MH_0", "MH_1","MH_2", "MH_3"});
            // Entries are added in this order, not sorted by the numbers passed.
            otherGames.AddItem("Avatar Ninja!",
                               LanguageExtender.Translate("AVATARNINJA_DESCRIPTION"),
                               5, 2010, 80, "AN_BA",
                               new List<string>{"AN_0", "AN_1","AN_2", "AN_3"});
            otherGames.AddItem("Avatar Ninja! 2",
                               LanguageExtender.Translate("AVATARNINJA2_DESCRIPTION"),
                               7, 2011, 80, "AN2_BA",                               
                               new List<string>{"AN2_0", "AN2_1","AN2_2", "AN2_3"});
            otherGames.AddItem("Avatar Bump!",
                               LanguageExtender.Translate("AVATARBUMP_DESCRIPTION"),
                               12, 2010, 80, "AB_BA",                               
                               new List<string>{"AB_0", "AB_1","AB_2", "AB_3"});
            otherGames.AddItem("Zombie Football Carnage",
                               LanguageExtender.Translate("ZOMBIEFOOTBALL_DESCRIPTION"),
                               2, 2011, 80, "ZFC_BA",                               
                               new List<string>{"ZFC_0", "ZFC_1","ZFC_2", "ZFC_3"});
            otherGames.AddItem("Infinity Danger",
                               LanguageExtender.Translate("INFINITY_DANGER_DESCRIPTION"),
                               3, 2011, 80, "ID_BA",                               
                               new List<string>{"ID_0", "ID_1","ID_2", "ID_3"});
            otherGames.AddItem("Inflamous",
                               LanguageExtender.Translate("INFLAMOUS_DESCRIPTION"),
                               3, 2011, 80, "IF_BA",                               
                               new List<string>{"IF_0", "IF_1","IF_2", "IF_3"});
            // This entry and the next pass 240 as the price in points, as the first entry does;
            // the rest pass 80.
            otherGames.AddItem("Avatar Farm!",
                               LanguageExtender.Translate("AVATARFARM_DESCRIPTION"),
                               8, 2011, 240, "AF_BA",                               
                               new List<string>{"AF_0", "AF_1","AF_2", "AF_3"});
            otherGames.AddItem("Raventhorne",
                               LanguageExtender.Translate("RAVENTHORNE_DESCRIPTION"),
                               8, 2011, 240, "RT_BA",                               
                               new List<string>{"RT_0", "RT_1","RT_2", "RT_3"});
        }
    }
}
