// Stand-in for the Unity engine (UnityEngine): Sprite, a rectangle of a texture with a pivot. Missing art gives a
// placeholder sprite over the placeholder texture of the same path.
using System;

namespace UnityEngine
{

    public sealed class Sprite : Object, IPlaceholderArt
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;          // in pixels from the rect's bottom-left corner, as Unity reports it
        float m_PixelsPerUnit = 100f;

        Sprite() { }

        void IPlaceholderArt.MakePlaceholder(string resourcePath)
        {
            m_Texture = ResourceStore.TextureFor(resourcePath);
            float w = m_Texture != null ? m_Texture.width : 100f, h = m_Texture != null ? m_Texture.height : 100f;
            m_Rect = new Rect(0f, 0f, w, h);
            m_Pivot = new Vector2(w * 0.5f, h * 0.5f);
        }

        // A data file describing a placeholder sets the fields by name (rect, pivot in pixels, pixelsPerUnit, texture).
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;

        /// <summary>The sprite's extent in its own space: the rect in units, placed so that the pivot is at the origin.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                var center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
