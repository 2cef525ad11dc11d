using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Template;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace AvatarPanic.Items
{
    /// <summary>
    /// Loading indicator: the translated "LOADING" text in the centre of the screen.
    /// </summary>
    class LoadingItem : RenderItem
    {
        public LoadingItem()
        {
            TextMesh text = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(1, Vector2.Zero, HorizontalAlignment.Center), 20);
            text.Text = LanguageExtender.Translate("LOADING");
            addMesh(text);
        }
    }
}
