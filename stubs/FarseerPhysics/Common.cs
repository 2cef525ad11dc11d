// Stand-in for the FarseerPhysics library: vertex lists and small fixed-size arrays.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    /// <summary>
    /// A list of polygon vertices in local coordinates (face i runs from vertex i to vertex i+1).
    /// </summary>
    public class Vertices : List<Vector2>
    {
        /// <summary>Creates an empty list with room for the given number of vertices.</summary>
        public Vertices(int capacity) : base(capacity)
        {
        }

        internal Vertices(IEnumerable<Vector2> vertices) : base(vertices)
        {
        }
    }

    /// <summary>
    /// Two values held inline.
    /// </summary>
    public struct FixedArray2<T>
    {
        /// <summary>Items 0 and 1.</summary>
        public T Value0, Value1;

        /// <summary>Gets or sets item 0 or 1.</summary>
        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Value0;
                    case 1: return Value1;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Value0 = value; break;
                    case 1: Value1 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// Three values held inline.
    /// </summary>
    public struct FixedArray3<T>
    {
        /// <summary>Items 0 to 2.</summary>
        public T Value0, Value1, Value2;

        /// <summary>Gets or sets item 0 to 2.</summary>
        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Value0;
                    case 1: return Value1;
                    case 2: return Value2;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Value0 = value; break;
                    case 1: Value1 = value; break;
                    case 2: Value2 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    /// <summary>
    /// Eight values held inline.
    /// </summary>
    public struct FixedArray8<T>
    {
        /// <summary>Items 0 to 7.</summary>
        public T Value0, Value1, Value2, Value3, Value4, Value5, Value6, Value7;

        /// <summary>Gets or sets item 0 to 7.</summary>
        public T this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Value0;
                    case 1: return Value1;
                    case 2: return Value2;
                    case 3: return Value3;
                    case 4: return Value4;
                    case 5: return Value5;
                    case 6: return Value6;
                    case 7: return Value7;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Value0 = value; break;
                    case 1: Value1 = value; break;
                    case 2: Value2 = value; break;
                    case 3: Value3 = value; break;
                    case 4: Value4 = value; break;
                    case 5: Value5 = value; break;
                    case 6: Value6 = value; break;
                    case 7: Value7 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }
}
