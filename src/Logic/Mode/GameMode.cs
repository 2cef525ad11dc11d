using Quasar;
using Quasar.Texts;
using Quasar.Templates;
using AvatarPanic.Template;
using AvatarPanic.Template.Controls;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Settings;
using AvatarPanic.Logic.Tutorial;

namespace AvatarPanic.Logic.Mode
{
    /// <summary>
    /// Play modes offered by the game: Panic and Campaign.
    /// </summary>
    enum GameMode
    {
        Panic, Campaign
    }
}
