// Stand-in for the engine's text meshes and fonts (Quasar.Meshes.Text): keep their text for the text screen.
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace Quasar.Meshes.Text
{
    /// <summary>
    /// Horizontal text alignment.
    /// </summary>
    public enum HorizontalAlignment
    {
        /// <summary>Left aligned.</summary>
        Left,
        /// <summary>Right aligned.</summary>
        Right,
        /// <summary>Centred.</summary>
        Center
    }

    /// <summary>
    /// Vertical text alignment.
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>Top aligned.</summary>
        Top,
        /// <summary>Centred.</summary>
        Center,
        /// <summary>Bottom aligned.</summary>
        Bottom
    }

    /// <summary>
    /// A bitmap font; only its name is kept.
    /// </summary>
    public class BitmapFont
    {
        /// <summary>Creates a font with a name.</summary>
        public BitmapFont(string name)
        {
            Name = name;
        }

        /// <summary>The font name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// Registry of fonts by name; unknown names give a new dummy font.
    /// </summary>
    public class BitmapFontManager
    {
        private readonly Dictionary<string, BitmapFont> fonts = new Dictionary<string, BitmapFont>();

        /// <summary>The shared registry.</summary>
        public static BitmapFontManager Fonts { get; } = new BitmapFontManager();

        /// <summary>The font with this name (created on first use).</summary>
        public BitmapFont this[string name]
        {
            get
            {
                string key = name ?? string.Empty;
                BitmapFont font;
                if (!fonts.TryGetValue(key, out font))
                {
                    font = new BitmapFont(key);
                    fonts[key] = font;
                }
                return font;
            }
        }
    }

    /// <summary>
    /// How a single-line text is laid out.
    /// </summary>
    public class TextDrawProperties
    {
        /// <summary>Creates properties with scale, offset and alignment.</summary>
        public TextDrawProperties(float scale, Vector2 offset, HorizontalAlignment alignment)
        {
            Scale = scale;
            Offset = offset;
            Alignment = alignment;
        }

        /// <summary>Creates properties with an alignment.</summary>
        public TextDrawProperties(HorizontalAlignment alignment)
            : this(1f, Vector2.Zero, alignment)
        {
        }

        /// <summary>Creates properties with scale and alignment.</summary>
        public TextDrawProperties(float scale, HorizontalAlignment alignment)
            : this(scale, Vector2.Zero, alignment)
        {
        }

        /// <summary>Creates properties with offset and alignment.</summary>
        public TextDrawProperties(Vector2 offset, HorizontalAlignment alignment)
            : this(1f, offset, alignment)
        {
        }

        /// <summary>Text scale.</summary>
        public float Scale { get; set; }

        /// <summary>Text offset.</summary>
        public Vector2 Offset { get; set; }

        /// <summary>Horizontal alignment.</summary>
        public HorizontalAlignment Alignment { get; set; }
    }

    /// <summary>
    /// How a boxed, wrapped text is laid out.
    /// </summary>
    public class TextBoxDrawProperties
    {
        /// <summary>Creates the properties.</summary>
        public TextBoxDrawProperties(HorizontalAlignment alignment, Vector2 size, float scale, VerticalAlignment verticalAlignment, Vector2 offset)
        {
            Alignment = alignment;
            Size = size;
            Scale = scale;
            VerticalAlignment = verticalAlignment;
            Offset = offset;
        }

        /// <summary>Horizontal alignment.</summary>
        public HorizontalAlignment Alignment { get; set; }

        /// <summary>Box size.</summary>
        public Vector2 Size { get; set; }

        /// <summary>Text scale.</summary>
        public float Scale { get; set; }

        /// <summary>Vertical alignment.</summary>
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>Text offset.</summary>
        public Vector2 Offset { get; set; }
    }

    /// <summary>
    /// A single-line text mesh; keeps its text in a live StringBuilder.
    /// </summary>
    public class TextMesh : Mesh
    {
        private readonly StringBuilder builder;

        /// <summary>Creates a text mesh with room for <paramref name="capacity"/> characters.</summary>
        public TextMesh(BitmapFont font, TextDrawProperties properties, int capacity)
            : this(font, properties, capacity, false)
        {
        }

        /// <summary>Creates a text mesh; <paramref name="dynamic"/> marks text that changes often.</summary>
        public TextMesh(BitmapFont font, TextDrawProperties properties, int capacity, bool dynamic)
        {
            Font = font;
            Properties = properties;
            builder = new StringBuilder(capacity > 0 ? capacity : 16);
            if (properties != null)
            {
                Scale = properties.Scale;
                Offset = properties.Offset;
            }
            else
            {
                Scale = 1f;
            }
        }

        /// <summary>The font.</summary>
        public BitmapFont Font { get; }

        /// <summary>The layout properties.</summary>
        public TextDrawProperties Properties { get; }

        /// <summary>Text scale.</summary>
        public float Scale { get; set; }

        /// <summary>The live text buffer.</summary>
        public StringBuilder StringBuilder
        {
            get { return builder; }
        }

        /// <summary>The text; setting it replaces the buffer's contents.</summary>
        public string Text
        {
            get { return builder.ToString(); }
            set
            {
                builder.Clear();
                builder.Append(value);
            }
        }

        /// <summary>The current text while visible (Alpha above 0.01), else null.</summary>
        public override string ScreenText => Alpha > 0.01f ? builder.ToString() : null;
    }

    /// <summary>
    /// A boxed, wrapped text mesh; keeps its text like a text mesh.
    /// </summary>
    public class TextBoxMesh : TextMesh
    {
        /// <summary>Creates a text box mesh.</summary>
        public TextBoxMesh(BitmapFont font, TextBoxDrawProperties properties, int capacity, bool dynamic)
            : base(font, null, capacity, dynamic)
        {
            if (properties != null)
            {
                Offset = properties.Offset;
            }
        }
    }
}
