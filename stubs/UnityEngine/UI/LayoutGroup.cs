// Stand-in for the Unity engine's LayoutGroup and GridLayoutGroup. The grid lays its active children out each
// frame (and when asked): constraintCount columns of cellSize cells with spacing between them, the first child at
// the lower left, filling each row left to right, rows upward; the block of cells is centred on the group.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        internal override void EngineUpdate()
        {
            SetLayoutHorizontal();
            SetLayoutVertical();
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        int constraintCount_ = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;

        public int constraintCount
        {
            get { return constraintCount_; }
            set { constraintCount_ = Mathf.Max(1, value); }
        }

        System.Collections.Generic.List<Transform> ActiveChildren()
        {
            var list = new System.Collections.Generic.List<Transform>();
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf && !child.destroyed)
                {
                    list.Add(child);
                }
            }
            return list;
        }

        public override void SetLayoutHorizontal()
        {
            var children = ActiveChildren();
            int columns = Mathf.Min(constraintCount_, Mathf.Max(1, children.Count));
            float width = columns * cellSize.x + (columns - 1) * spacing.x;
            for (int i = 0; i < children.Count; i++)
            {
                int column = i % constraintCount_;
                Vector3 p = children[i].localPosition;
                p.x = -width / 2f + column * (cellSize.x + spacing.x) + cellSize.x / 2f;
                children[i].localPosition = p;
                if (children[i] is RectTransform rt)
                {
                    rt.sizeDelta = cellSize;
                }
            }
        }

        public override void SetLayoutVertical()
        {
            var children = ActiveChildren();
            int rows = (children.Count + constraintCount_ - 1) / constraintCount_;
            float height = rows * cellSize.y + (rows - 1) * spacing.y;
            for (int i = 0; i < children.Count; i++)
            {
                int row = i / constraintCount_;
                Vector3 p = children[i].localPosition;
                p.y = -height / 2f + row * (cellSize.y + spacing.y) + cellSize.y / 2f;
                children[i].localPosition = p;
            }
        }
    }
}
