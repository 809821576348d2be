// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): RectOffset and the layout components. They keep their
// settings (padding, spacing, alignment, cell size, constraints, the layout element's sizes) and report the preferred
// size their children ask for; they do not move or size the children (no layout pass).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>Margins on the four sides of a rect.</summary>
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left;
        [SerializeField] int m_Right;
        [SerializeField] int m_Top;
        [SerializeField] int m_Bottom;

        public RectOffset() { }

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;

        public override string ToString() => string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", m_Left, m_Right, m_Top, m_Bottom);
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    /// <summary>The sizes a rect asks of its layout group: from its layout elements, the highest priority first.</summary>
    public static class LayoutUtility
    {
        public static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0f);
        public static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0f);
        public static float GetPreferredWidth(RectTransform rect) => Math.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
        public static float GetPreferredHeight(RectTransform rect) => Math.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0f));

        /// <summary>Among the enabled layout elements of the rect, the value of the highest priority that sets it (values below 0 are unset).</summary>
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float value = defaultValue;
            int priority = int.MinValue;
            foreach (var c in rect.GetComponents<Component>())
            {
                if (!(c is ILayoutElement e)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = property(e);
                if (v < 0f) continue;
                int p = e.layoutPriority;
                if (p > priority) { priority = p; value = v; }
                else if (p == priority && v > value) value = v;
            }
            return value;
        }

        internal static bool Ignored(RectTransform rect)
        {
            foreach (var c in rect.GetComponents<Component>())
                if (c is ILayoutIgnorer i && (!(c is Behaviour b) || b.isActiveAndEnabled) && i.ignoreLayout) return true;
            return false;
        }
    }

    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        protected LayoutGroup() { }

        public RectOffset padding { get => m_Padding; set => m_Padding = value ?? new RectOffset(); }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }

        protected RectTransform rectTransform => transform as RectTransform;

        /// <summary>The active child rects that take part in the layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform)
                    if (t is RectTransform rt && rt.gameObject.activeInHierarchy && !LayoutUtility.Ignored(rt)) list.Add(rt);
                return list;
            }
        }

        /// <summary>
        /// The minimum sizes here are only the padding. Unity's layout groups also count their
        /// children in minWidth and minHeight: summed along a horizontal or vertical group's axis
        /// and the largest across it, or whole cells for a grid. This class adds no child to
        /// either.
        /// </summary>
        public virtual float minWidth => padding.horizontal;
        public virtual float minHeight => padding.vertical;
        public abstract float preferredWidth { get; }
        public abstract float preferredHeight { get; }
        public virtual int layoutPriority => 0;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        /// <summary>Along the group's axis the children's sizes add up with the spacing; across it the largest counts.</summary>
        protected float PreferredAlong(int axis, bool isVertical)
        {
            var children = rectChildren;
            float total = axis == 0 ? padding.horizontal : padding.vertical;
            float size = 0f;
            bool along = (axis == 1) == isVertical;
            bool controls = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            foreach (var c in children)
            {
                float s = controls ? (axis == 0 ? LayoutUtility.GetPreferredWidth(c) : LayoutUtility.GetPreferredHeight(c)) : (axis == 0 ? c.sizeDelta.x : c.sizeDelta.y);
                if (along) size += s; else size = Math.Max(size, s);
            }
            if (along && children.Count > 1) size += m_Spacing * (children.Count - 1);
            return total + size;
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
        public override float preferredWidth => PreferredAlong(0, false);
        public override float preferredHeight => PreferredAlong(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
        public override float preferredWidth => PreferredAlong(0, true);
        public override float preferredHeight => PreferredAlong(1, true);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        protected GridLayoutGroup() { }

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }

        /// <summary>The columns and rows the children fill: fixed by the constraint, else as many columns as fit the width.</summary>
        void Grid(out int columns, out int rows)
        {
            int n = rectChildren.Count;
            if (m_Constraint == Constraint.FixedColumnCount) { columns = m_ConstraintCount; rows = (n + columns - 1) / columns; }
            else if (m_Constraint == Constraint.FixedRowCount) { rows = m_ConstraintCount; columns = (n + rows - 1) / rows; }
            else
            {
                // In the flexible mode the preferred width as well as the height uses the columns
                // that fit the rect's current width, capped at the child count. Unity's grid
                // prefers the ceiling of the square root of the child count as its columns (5
                // children give 3, so 300 wide) and uses the width only for the rows. Here 5 cells
                // of 100 in a 250-wide rect with no padding or spacing give floor(250.001 / 100) =
                // 2 columns and a preferred width of 200.
                float width = rectTransform != null ? rectTransform.rect.width - padding.horizontal : 0f;
                columns = m_CellSize.x + m_Spacing.x > 0 ? Math.Max(1, (int)Math.Floor((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x))) : 1;
                columns = Math.Min(columns, Math.Max(1, n));
                rows = (n + columns - 1) / columns;
            }
        }

        public override float preferredWidth { get { Grid(out int c, out _); return padding.horizontal + c * m_CellSize.x + Math.Max(0, c - 1) * m_Spacing.x; } }
        public override float preferredHeight { get { Grid(out _, out int r); return padding.vertical + r * m_CellSize.y + Math.Max(0, r - 1) * m_Spacing.y; } }
    }

    /// <summary>The sizes a child asks of its layout group; -1 leaves a size to the other layout elements.</summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1f;
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;
        [SerializeField] int m_LayoutPriority = 1;

        protected LayoutElement() { }

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual int layoutPriority { get => m_LayoutPriority; set => m_LayoutPriority = value; }
    }
}
