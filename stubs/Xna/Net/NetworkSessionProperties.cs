// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSessionProperties (session search keys); plain, no networking.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Eight optional integer values that describe a network session. Only keeps what is set.
    /// </summary>
    public class NetworkSessionProperties
    {
        private readonly int?[] values = new int?[8];

        /// <summary>Number of slots (8).</summary>
        public int Count { get { return values.Length; } }

        /// <summary>The value in slot <paramref name="index"/> (null when unset).</summary>
        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }
}
