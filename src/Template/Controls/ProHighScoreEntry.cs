/*
 * Groups the four text meshes that make up one displayed high-score row.
 */
using Quasar.Meshes.Text;

namespace AvatarPanic.Template.Controls
{
    internal struct ProHighScoreEntry
    {
        public TextMesh pos;
        public TextMesh gamertag;
        public TextMesh score;
        public TextMesh level;
    }
}
