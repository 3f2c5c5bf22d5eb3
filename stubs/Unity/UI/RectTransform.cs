// Stand-in for UnityEngine.RectTransform (Unity engine UI layout), written for this project's callers:
// the rectangle's values (anchors, pivot, sizeDelta, anchoredPosition, offsetMin, rect). There is no
// layout pass: the anchored position is the local position measured from the anchor reference point
// inside the parent's rect (the parent's rect is empty when the parent is no RectTransform), and
// changing anchors or pivot keeps the anchored position, as the engine does.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set
            {
                Vector2 kept = anchoredPosition;
                m_AnchorMin = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set
            {
                Vector2 kept = anchoredPosition;
                m_AnchorMax = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set
            {
                Vector2 kept = anchoredPosition;
                m_Pivot = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                Vector3 local = localPosition;
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>The lower left corner relative to the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                Vector2 change = value - current;
                m_SizeDelta = m_SizeDelta - change;
                anchoredPosition = anchoredPosition + new Vector2(change.x * (1f - m_Pivot.x), change.y * (1f - m_Pivot.y));
            }
        }

        /// <summary>The rectangle in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize();
                float width = parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float height = parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect == null ? Vector2.zero : parentRect.rect.size;
        }

        /// <summary>Where the anchors point to in the parent's local space (lerped by the pivot when stretched).</summary>
        private Vector2 AnchorReference()
        {
            RectTransform parentRect = parent as RectTransform;
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            Rect p = parentRect.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
        }
    }
}
