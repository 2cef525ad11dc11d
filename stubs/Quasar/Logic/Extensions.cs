// Stand-in for the engine's small extensions (Quasar.Global): StringBuilder.AppendNumber and Vector3.ToVector2.
using System;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// How <see cref="StringBuilderExtensions.AppendNumber(StringBuilder, long, AppendNumberOptions)"/> writes a number.
    /// </summary>
    [Flags]
    public enum AppendNumberOptions
    {
        /// <summary>Plain digits, "-" for negatives.</summary>
        None = 0,
        /// <summary>Positive numbers get a "+" sign.</summary>
        ForceSign = 1,
        /// <summary>Pads with zeros up to the requested digit count.</summary>
        LeadingZero = 2,
        /// <summary>Groups thousands with "," (e.g. 1,234,567).</summary>
        HasThousandSeparator = 4
    }

    /// <summary>
    /// Number formatting straight into a <see cref="StringBuilder"/> (invariant culture).
    /// </summary>
    public static class StringBuilderExtensions
    {
        /// <summary>Appends the number as plain digits.</summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, long value)
        {
            return AppendNumber(sb, value, 0, AppendNumberOptions.None);
        }

        /// <summary>Appends the number with the given options.</summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, long value, AppendNumberOptions options)
        {
            return AppendNumber(sb, value, 0, options);
        }

        /// <summary>
        /// Appends the number; with <see cref="AppendNumberOptions.LeadingZero"/> it is padded with zeros
        /// to at least <paramref name="digits"/> digits (e.g. 5 with 2 digits gives "05").
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, long value, int digits, AppendNumberOptions options)
        {
            if (value < 0)
            {
                sb.Append('-');
            }
            else if (value > 0 && (options & AppendNumberOptions.ForceSign) != 0)
            {
                sb.Append('+');
            }

            // Magnitude as unsigned so long.MinValue works too.
            ulong magnitude = value < 0 ? (ulong)(-(value + 1)) + 1 : (ulong)value;
            string text = magnitude.ToString(CultureInfo.InvariantCulture);

            if ((options & AppendNumberOptions.LeadingZero) != 0 && text.Length < digits)
            {
                text = new string('0', digits - text.Length) + text;
            }

            if ((options & AppendNumberOptions.HasThousandSeparator) != 0 && text.Length > 3)
            {
                var grouped = new StringBuilder(text.Length + text.Length / 3);
                int first = text.Length % 3;
                if (first == 0)
                {
                    first = 3;
                }
                grouped.Append(text, 0, first);
                for (int i = first; i < text.Length; i += 3)
                {
                    grouped.Append(',');
                    grouped.Append(text, i, 3);
                }
                text = grouped.ToString();
            }

            return sb.Append(text);
        }

        /// <summary>
        /// Appends a decimal number cut (not rounded) to <paramref name="decimals"/> places, e.g. 0.19 with 1 gives "0.1".
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder sb, float value, int decimals)
        {
            if (decimals < 0)
            {
                decimals = 0;
            }
            double scale = Math.Pow(10, decimals);
            // The tiny bias keeps values such as 0.7f (stored as 0.69999...) from dropping a digit.
            double cut = Math.Truncate(value * scale + (value >= 0 ? 1e-4 : -1e-4)) / scale;
            return sb.Append(cut.ToString("F" + decimals.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Vector conversions.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>The X and Y of the vector.</summary>
        public static Vector2 ToVector2(this Vector3 v)
        {
            return new Vector2(v.X, v.Y);
        }
    }
}
