// Stand-in for the engine's math helpers (Quasar.Global.GameMath) and its shared random stream (FastRandom).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Xna.Framework;

namespace Quasar.Global
{
    /// <summary>
    /// Small math, parsing and random helpers shared by the whole game.
    /// </summary>
    public static class GameMath
    {
        /// <summary>The random stream shared by game logic and presentation (replaceable, e.g. by a seeded one in tests).</summary>
        public static FastRandom Random { get; set; } = new FastRandom();

        /// <summary>Colour from 0-255 components to a 0..1 vector.</summary>
        public static Vector3 RGBToVector(int r, int g, int b)
        {
            return new Vector3(r / 255f, g / 255f, b / 255f);
        }

        /// <summary>The number as text in the invariant culture.</summary>
        public static string IntToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Parses an int (invariant culture); 0 when empty or malformed.</summary>
        public static int ParseInt(string text)
        {
            int value;
            if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>Parses a long (invariant culture); 0 when empty or malformed.</summary>
        public static long ParseLong(string text)
        {
            long value;
            if (text != null && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>Eases <paramref name="from"/> toward <paramref name="to"/>: from*s + to*(1-s), once per call.</summary>
        public static float Damping(float from, float to, float s)
        {
            return from * s + to * (1 - s);
        }

        /// <summary>Linear interpolation to*t + from*(1-t), not clamped.</summary>
        public static float Interpolate(float from, float to, float t)
        {
            return to * t + from * (1 - t);
        }

        /// <summary>Moves <paramref name="from"/> toward <paramref name="to"/> by at most <paramref name="step"/>.</summary>
        public static float Approximate(float from, float to, float step)
        {
            step = Math.Abs(step);
            if (Math.Abs(to - from) <= step)
            {
                return to;
            }
            return from < to ? from + step : from - step;
        }

        /// <summary>Clamps <paramref name="value"/> to [min, max] (note the argument order).</summary>
        public static float Clamp(float min, float max, float value)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>A vector with both components drawn from [min, max) (two draws from <see cref="Random"/>).</summary>
        public static Vector2 RandomVector2(float min, float max)
        {
            float x = Random.NextFloat(min, max);
            float y = Random.NextFloat(min, max);
            return new Vector2(x, y);
        }

        /// <summary>A vector of the given length pointing at the given angle (radians, counter-clockwise from +X).</summary>
        public static Vector2 VectorFromAngle(float angle, float length)
        {
            return new Vector2((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length);
        }

        /// <summary>The vector rotated counter-clockwise by <paramref name="angle"/> radians.</summary>
        public static Vector2 RotateVector(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }

        /// <summary>The vector scaled to the given length (a zero vector stays zero).</summary>
        public static Vector2 VectorSetLength(Vector2 v, float length)
        {
            float current = v.Length();
            if (current == 0)
            {
                return Vector2.Zero;
            }
            return v * (length / current);
        }

        /// <summary>Whether the vector has zero length.</summary>
        public static bool ZeroLength(Vector2 v)
        {
            return v.X == 0 && v.Y == 0;
        }

        /// <summary>Whether <paramref name="point"/> lies inside the box of <paramref name="size"/> centred on <paramref name="center"/> (edges included).</summary>
        public static bool InsideBox(Vector2 center, Vector2 size, Vector2 point)
        {
            return Math.Abs(point.X - center.X) <= size.X * 0.5f && Math.Abs(point.Y - center.Y) <= size.Y * 0.5f;
        }

        /// <summary>Appends the English ordinal suffix of <paramref name="n"/> ("st", "nd", "rd" or "th").</summary>
        public static void OrdinalFor(int n, StringBuilder sb)
        {
            int lastTwo = Math.Abs(n) % 100;
            if (lastTwo >= 11 && lastTwo <= 13)
            {
                sb.Append("th");
                return;
            }
            switch (Math.Abs(n) % 10)
            {
                case 1: sb.Append("st"); break;
                case 2: sb.Append("nd"); break;
                case 3: sb.Append("rd"); break;
                default: sb.Append("th"); break;
            }
        }
    }

    /// <summary>
    /// A <see cref="System.Random"/> with the extra draws the game uses.
    /// </summary>
    public class FastRandom : Random
    {
        /// <summary>A randomly seeded stream.</summary>
        public FastRandom()
        {
        }

        /// <summary>A stream with a fixed seed (repeatable).</summary>
        public FastRandom(int seed)
            : base(seed)
        {
        }

        /// <summary>A float in [0, 1).</summary>
        public float NextFloat()
        {
            return (float)NextDouble();
        }

        /// <summary>A float in [0, max).</summary>
        public float NextFloat(float max)
        {
            return (float)(NextDouble() * max);
        }

        /// <summary>A float in [min, max).</summary>
        public float NextFloat(float min, float max)
        {
            return (float)(min + NextDouble() * (max - min));
        }

        /// <summary>True or false with equal chance.</summary>
        public bool NextBool()
        {
            return Next(2) == 1;
        }

        /// <summary>True with probability <paramref name="chance"/> (one draw).</summary>
        public bool RollDice(float chance)
        {
            return NextDouble() < chance;
        }

        /// <summary>
        /// Weighted choice: each entry's key is its weight. One draw; default(T) for an empty list.
        /// </summary>
        public T RandomSelect<T>(List<KeyValuePair<float, T>> weighted)
        {
            if (weighted == null || weighted.Count == 0)
            {
                return default(T);
            }

            float total = 0;
            foreach (var kv in weighted)
            {
                total += Math.Max(0, kv.Key);
            }

            float rand = NextFloat(total);
            float cumulative = 0;
            foreach (var kv in weighted)
            {
                cumulative += Math.Max(0, kv.Key);
                if (rand < cumulative)
                {
                    return kv.Value;
                }
            }
            return weighted[weighted.Count - 1].Value;
        }
    }
}
