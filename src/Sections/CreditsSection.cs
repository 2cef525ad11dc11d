/*
 * Fills the shared credits section with this game's entries and hands the base the section to
 * return to and the game template. After all entries are added it calls OnChange.
 */
using AvatarPanic.Template;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template.Controls;
using Quasar.Global;
using Quasar.Textures;

namespace AvatarPanic.Sections
{
    internal class CreditsSection : Quasar.GameUtils.Sections.CreditsSection
    {

        public CreditsSection(int previousSectionId)
            : base(previousSectionId, ExtendedGameTemplate.Template)
        {
            // The first entry uses the overload with a contact text, where "\n" splits the text
            // into two lines.
            credits.AddItem("Lorrevia Studios", 
                            TextureManager.Textures["Credits/lorrevia"],
                            "Web: http://www.gamestudio.example \nTwitter: @gamestudio");
            // Each person entry passes a name, a second text, a texture and a CreditsFunctions
            // value cast from an integer.
            credits.AddItem("Aaron Sample", "CodeFox",
                            TextureManager.Textures["Credits/codefox"],
                            (CreditsFunctions)39);
            credits.AddItem("Brian Sample", "PixelOwl",
                            TextureManager.Textures["Credits/pixelowl"],
                            (CreditsFunctions)95);
            credits.AddItem("ArtDept", "",
                            TextureManager.Textures["Credits/artdept"],
                            (CreditsFunctions)16);
            credits.AddItem("Carl Sample", "",
                            TextureManager.Textures["Credits/carlsample"],
                            (CreditsFunctions)4);
            // Entries with no picture share the same placeholder texture.
            credits.AddItem("Dana Sample", "",
                            TextureManager.Textures["Credits/noavatar"],
                            (CreditsFunctions)4);
            credits.AddItem("Evan Sample", "",
                            TextureManager.Textures["Credits/noavatar"],
                            (CreditsFunctions)4);
            // Called once after the list is complete.
            OnChange();
        }
    }
}
