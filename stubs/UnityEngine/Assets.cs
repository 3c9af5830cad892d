// Stand-in for Unity's asset types (no rendering): TextAsset (a file's text/bytes), Sprite,
// Texture/Texture2D, Material, Shader, Font (with CharacterInfo), AudioClip. Missing art is a
// blank placeholder object named after its path.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

        // The file's text (UTF-8, a byte order mark dropped).
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }

        // A placeholder has an empty rect.
        public Rect rect { get; internal set; }
    }

    public class Shader : Object
    {
        internal Shader() { }

        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        internal Material() { }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
    }

    // A font without glyph data: every character advances by its nominal width (0.6 x size,
    // a full width for CJK), so text measuring code gets plausible numbers.
    public class Font : Object
    {
        internal Font() { }

        // Every character's info is always available: nothing to request.
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size > 0 ? size : 14;
            bool wide = ch >= 0x1100 && (ch <= 0x115F || (ch >= 0x2E80 && ch <= 0xA4CF) || (ch >= 0xAC00 && ch <= 0xD7A3) || (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0xFF00 && ch <= 0xFF60));
            info = new CharacterInfo { index = ch, size = s, style = style, advance = (int)Math.Round(s * (wide ? 1f : 0.6f)) };
            return true;
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }

        // A placeholder clip has no samples.
        public float length { get; internal set; }
    }
}
