/*
 * Lists the two game modes, Panic and Campaign, without explicit values.
 */
namespace AvatarPanic.Logic.Mode
{
    enum GameMode
    {
        Panic, Campaign
    }
}
