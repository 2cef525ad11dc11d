// Stand-in for the engine's XML attribute helpers (Quasar.Global.XDocHelper), also usable as XElement extensions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Reads and writes typed XML attributes. A Parse call returns its default (or 0/false/zero)
    /// when the attribute is missing or malformed; numbers use the invariant culture.
    /// </summary>
    public static class XDocHelper
    {
        private static readonly char[] Vector2Separators = { ' ', ',' };

        /// <summary>Whether the element has the attribute.</summary>
        public static bool HasAttribute(this XElement element, string name)
        {
            return element != null && element.Attribute(name) != null;
        }

        /// <summary>The attribute's text, or "" when it is missing.</summary>
        public static string GetAttribute(this XElement element, string name)
        {
            return GetAttribute(element, name, "");
        }

        /// <summary>The attribute's text, or <paramref name="defaultValue"/> when it is missing.</summary>
        public static string GetAttribute(this XElement element, string name, string defaultValue)
        {
            XAttribute attribute = element == null ? null : element.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }

        /// <summary>Int attribute; 0 when missing or malformed.</summary>
        public static int ParseIntAttribute(this XElement element, string name)
        {
            return ParseIntAttribute(element, name, 0);
        }

        /// <summary>Int attribute; <paramref name="defaultValue"/> when missing or malformed.</summary>
        public static int ParseIntAttribute(this XElement element, string name, int defaultValue)
        {
            int value;
            string text = GetAttribute(element, name);
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>Long attribute; 0 when missing or malformed.</summary>
        public static long ParseLongAttribute(this XElement element, string name)
        {
            return ParseLongAttribute(element, name, 0);
        }

        /// <summary>Long attribute; <paramref name="defaultValue"/> when missing or malformed.</summary>
        public static long ParseLongAttribute(this XElement element, string name, long defaultValue)
        {
            long value;
            string text = GetAttribute(element, name);
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>Float attribute; 0 when missing or malformed.</summary>
        public static float ParseFloatAttribute(this XElement element, string name)
        {
            return ParseFloatAttribute(element, name, 0f);
        }

        /// <summary>Float attribute; <paramref name="defaultValue"/> when missing or malformed.</summary>
        public static float ParseFloatAttribute(this XElement element, string name, float defaultValue)
        {
            float value;
            return TryParseFloat(GetAttribute(element, name), out value) ? value : defaultValue;
        }

        /// <summary>Bool attribute: "true" (any case) is true, other text false; false when missing.</summary>
        public static bool ParseBoolAttribute(this XElement element, string name)
        {
            return ParseBoolAttribute(element, name, false);
        }

        /// <summary>Bool attribute: "true" (any case) is true, other text false; <paramref name="defaultValue"/> when missing or empty.</summary>
        public static bool ParseBoolAttribute(this XElement element, string name, bool defaultValue)
        {
            string text = GetAttribute(element, name);
            if (text.Length == 0)
            {
                return defaultValue;
            }
            return string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Vector2 attribute "x,y" or "x y" (exactly two parts); zero when missing or malformed.</summary>
        public static Vector2 ParseVector2Attribute(this XElement element, string name)
        {
            return ParseVector2Attribute(element, name, Vector2.Zero);
        }

        /// <summary>Vector2 attribute "x,y" or "x y" (exactly two parts); <paramref name="defaultValue"/> when missing or malformed.</summary>
        public static Vector2 ParseVector2Attribute(this XElement element, string name, Vector2 defaultValue)
        {
            Vector2 value;
            return TryParseVector2(GetAttribute(element, name), out value) ? value : defaultValue;
        }

        /// <summary>
        /// Reads a ';'-separated list of Vector2 ("x,y;x,y;...") into <paramref name="list"/>,
        /// emptying it first when <paramref name="clear"/> is set. Malformed items are skipped.
        /// Returns the number of points read.
        /// </summary>
        public static int ParseVector2ListAttribute(this XElement element, string name, List<Vector2> list, bool clear)
        {
            if (clear)
            {
                list.Clear();
            }

            int count = 0;
            foreach (string item in GetAttribute(element, name).Split(';'))
            {
                Vector2 value;
                if (TryParseVector2(item.Trim(), out value))
                {
                    list.Add(value);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Colour attribute: "r,g,b" with floats 0..1, "(R,G,B)" with 0-255, or "#RRGGBB" / "RRGGBB";
        /// <paramref name="defaultValue"/> when missing or malformed.
        /// </summary>
        public static Vector3 ParseColor3Attribute(this XElement element, string name, Vector3 defaultValue)
        {
            Vector3 value;
            return TryParseColor3(GetAttribute(element, name), out value) ? value : defaultValue;
        }

        /// <summary>Colour attribute; zero (black) when missing or malformed.</summary>
        public static Vector3 ParseColor3Attribute(this XElement element, string name)
        {
            return ParseColor3Attribute(element, name, Vector3.Zero);
        }

        /// <summary>Writes an int attribute (invariant culture).</summary>
        public static void SetIntAttribute(this XElement element, string name, int value)
        {
            element.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Writes a long attribute (invariant culture).</summary>
        public static void SetLongAttribute(this XElement element, string name, long value)
        {
            element.SetAttributeValue(name, value.ToString(CultureInfo.InvariantCulture));
        }

        private static bool TryParseFloat(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static bool TryParseVector2(string text, out Vector2 value)
        {
            value = Vector2.Zero;
            // Splitting on both separators means "1, 2" gives three parts and is rejected.
            string[] parts = text.Split(Vector2Separators);
            float x, y;
            if (parts.Length != 2 || !TryParseFloat(parts[0], out x) || !TryParseFloat(parts[1], out y))
            {
                return false;
            }
            value = new Vector2(x, y);
            return true;
        }

        private static bool TryParseColor3(string text, out Vector3 value)
        {
            value = Vector3.Zero;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            if (text.StartsWith("(") && text.EndsWith(")"))
            {
                string[] parts = text.Substring(1, text.Length - 2).Split(',');
                int r, g, b;
                if (parts.Length != 3
                    || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out r)
                    || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out g)
                    || !int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out b))
                {
                    return false;
                }
                value = new Vector3(r / 255f, g / 255f, b / 255f);
                return true;
            }

            if (text.Contains(","))
            {
                string[] parts = text.Split(',');
                float r, g, b;
                if (parts.Length != 3 || text.Contains(" ")
                    || !TryParseFloat(parts[0], out r) || !TryParseFloat(parts[1], out g) || !TryParseFloat(parts[2], out b))
                {
                    return false;
                }
                value = new Vector3(r, g, b);
                return true;
            }

            string hex = text.StartsWith("#") ? text.Substring(1) : text;
            int rgb;
            if (hex.Length != 6 || !int.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgb))
            {
                return false;
            }
            value = new Vector3(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f);
            return true;
        }
    }
}
