// Stand-in for the Unity engine (UnityEngine): TextAsset, a text or binary file of the game's data.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text)
        {
            m_Text = text ?? "";
            m_Bytes = Encoding.UTF8.GetBytes(m_Text);
        }

        internal static TextAsset FromFile(string file)
        {
            var bytes = File.ReadAllBytes(file);
            var asset = new TextAsset();
            asset.m_Bytes = bytes;
            asset.m_Text = null; // decoded on first use
            return asset;
        }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    // UTF-8, without a byte order mark.
                    int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
                }
                return m_Text;
            }
        }
        public override string ToString() => text;
    }
}
