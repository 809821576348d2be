// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect. The content moves inside the viewport by drags, inertia
// and the normalized positions (0 at the bottom/left end, 1 at the top/right end), measured from the
// real rects of the content and the viewport; onValueChanged reports each change of position at the end of the frame.
// Without layout, the content's size is what its RectTransform says.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this class handles no scroll-wheel events (it does not implement
    /// IScrollHandler) and drives no scrollbars. The content moves only by drags, inertia, the
    /// spring back and the normalized positions.
    /// </summary>
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        /// <summary>Set while the player's movement (drag, wheel, inertia) may have left the content out of bounds.</summary>
        bool m_Moving;
        Vector2 m_PointerStart, m_ContentStartPosition;
        Vector2 m_PrevPosition, m_PrevContentSize, m_PrevViewSize;
        bool m_HasPrev;

        protected ScrollRect() { }

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // ---- bounds, in the viewport's local space ----
        void ViewExtents(int axis, out float min, out float max)
        {
            var r = viewRect.rect;
            min = axis == 0 ? r.xMin : r.yMin;
            max = axis == 0 ? r.xMax : r.yMax;
        }

        /// <summary>The content's extent along the axis; content smaller than the view counts as the view's size around its pivot.</summary>
        void ContentExtents(int axis, out float min, out float max)
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var view = viewRect;
            min = float.PositiveInfinity; max = float.NegativeInfinity;
            foreach (var c in corners)
            {
                var p = view.InverseTransformPoint(c);
                float v = axis == 0 ? p.x : p.y;
                min = Math.Min(min, v); max = Math.Max(max, v);
            }
            ViewExtents(axis, out float vmin, out float vmax);
            float size = max - min, viewSize = vmax - vmin;
            if (size < viewSize)
            {
                float pivot = axis == 0 ? m_Content.pivot.x : m_Content.pivot.y;
                float grow = viewSize - size;
                min -= grow * pivot;
                max += grow * (1f - pivot);
            }
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null || viewRect == null) return 0f;
            ViewExtents(axis, out float vmin, out float vmax);
            ContentExtents(axis, out float cmin, out float cmax);
            float hidden = (cmax - cmin) - (vmax - vmin);
            if (hidden <= 0.0001f) return vmin > cmin + 0.001f ? 1f : 0f;
            return (vmin - cmin) / hidden;
        }

        /// <summary>Moves the content so that the given share of its hidden part lies below (or left of) the view.</summary>
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null || viewRect == null) return;
            ViewExtents(axis, out float vmin, out float vmax);
            ContentExtents(axis, out float cmin, out float cmax);
            float hidden = (cmax - cmin) - (vmax - vmin);
            float delta = (vmin - value * hidden) - cmin;
            if (Mathf.Abs(delta) <= 0.01f) return;
            var viewDelta = axis == 0 ? new Vector3(delta, 0f, 0f) : new Vector3(0f, delta, 0f);
            var world = viewRect.TransformVector(viewDelta);
            var local = m_Content.parent != null ? m_Content.parent.InverseTransformVector(world) : world;
            m_Content.localPosition += local;
            var v = m_Velocity; v[axis] = 0f; m_Velocity = v;
        }

        /// <summary>How far the content, moved by delta, must go back to stay inside the view (zero when unrestricted).</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return offset;
            // delta is in the content's anchored units; measure it in the view's space.
            var world = m_Content.parent != null ? m_Content.parent.TransformVector(delta) : (Vector3)delta;
            var d = (Vector2)viewRect.InverseTransformVector(world);
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                ViewExtents(axis, out float vmin, out float vmax);
                ContentExtents(axis, out float cmin, out float cmax);
                cmin += d[axis]; cmax += d[axis];
                float o = 0f;
                if (axis == 0) { if (cmin > vmin) o = vmin - cmin; else if (cmax < vmax) o = vmax - cmax; }
                else { if (cmax < vmax) o = vmax - cmax; else if (cmin > vmin) o = vmin - cmin; }
                offset[axis] = o;
            }
            // Back into the content's anchored units.
            var back = viewRect.TransformVector(offset);
            return m_Content.parent != null ? (Vector2)m_Content.parent.InverseTransformVector(back) : (Vector2)back;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            var current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position != current) m_Content.anchoredPosition = position;
        }

        float ScaleFactor { get { var c = UIHierarchy.CanvasOf(gameObject); return c != null && c.scaleFactor > 0 ? c.scaleFactor : 1f; } }

        // ---- input ----
        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStart = eventData.position;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
            m_Moving = true;
        }

        /// <summary>The content follows the pointer from where the drag began; a clamped rect stops at its ends.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            // The pointer's screen movement becomes content units only by dividing it by the
            // canvas scale factor. Unity's ScrollRect maps the pointer into the viewport's local
            // space through the event camera, so a rotated or separately scaled view follows the
            // pointer differently there.
            var pointerDelta = (eventData.position - m_PointerStart) / ScaleFactor;
            var position = m_ContentStartPosition + pointerDelta;
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            if (m_MovementType == MovementType.Clamped) position += offset;
            else if (m_MovementType == MovementType.Elastic)
            {
                // Past an end the content gives way less and less (rubber band).
                var view = viewRect.rect.size;
                for (int a = 0; a < 2; a++)
                    if (offset[a] != 0f && view[a] > 0f)
                    {
                        float over = -offset[a];
                        position[a] = position[a] + offset[a] + (1f - 1f / (Mathf.Abs(over) * 0.55f / view[a] + 1f)) * view[a] * Mathf.Sign(over);
                    }
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_HasPrev = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        /// <summary>Inertia and the spring back after the player's movement (unscaled time), then onValueChanged if the content moved.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null || viewRect == null) return;
            float dt = Time.unscaledDeltaTime;
            var position = m_Content.anchoredPosition;
            // m_Moving is set only in OnBeginDrag, so content left out of bounds or given a
            // velocity by code stays put here until the next drag. Unity's ScrollRect springs
            // back, clamps or coasts whenever the content is out of bounds or has velocity, with
            // no drag needed first.
            if (!m_Dragging && m_Moving && dt > 0f)
            {
                var offset = CalculateOffset(Vector2.zero);
                var v = m_Velocity;
                for (int a = 0; a < 2; a++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[a] != 0f)
                    {
                        // Springs back within about the elasticity time.
                        float k = m_Elasticity <= 0f ? 1f : Mathf.Clamp01(dt / m_Elasticity);
                        position[a] += offset[a] * k;
                        if (Mathf.Abs(offset[a] * (1f - k)) < 0.5f) position[a] += offset[a] * (1f - k);
                        v[a] = 0f;
                    }
                    else if (m_Inertia)
                    {
                        v[a] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(v[a]) < 1f) v[a] = 0f;
                        position[a] += v[a] * dt;
                    }
                    else v[a] = 0f;
                }
                m_Velocity = v;
                if (m_MovementType == MovementType.Clamped)
                {
                    var o = CalculateOffset(position - m_Content.anchoredPosition);
                    position += o;
                    if (o.x != 0f) m_Velocity.x = 0f;
                    if (o.y != 0f) m_Velocity.y = 0f;
                }
                SetContentAnchoredPosition(position);
                if (m_Velocity == Vector2.zero && CalculateOffset(Vector2.zero) == Vector2.zero) m_Moving = false;
            }
            if (m_Dragging && m_Inertia && dt > 0f)
            {
                var newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
            }
            var contentSize = m_Content.rect.size;
            var viewSize = viewRect.rect.size;
            if (m_HasPrev && (m_Content.anchoredPosition != m_PrevPosition || contentSize != m_PrevContentSize || viewSize != m_PrevViewSize))
                m_OnValueChanged.Invoke(normalizedPosition);
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevContentSize = contentSize;
            m_PrevViewSize = viewSize;
            m_HasPrev = true;
        }
    }
}
