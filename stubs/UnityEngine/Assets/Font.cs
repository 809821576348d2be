// Stand-in for the Unity engine (UnityEngine): Font. No glyphs are drawn; a font has its name and size.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Material material { get; set; }
        public bool dynamic => true;
        /// <summary>The size the font was imported at; 0 for a dynamic font, which draws at any size.</summary>
        public int fontSize { get; internal set; }
    }
}
