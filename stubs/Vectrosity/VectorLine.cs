// Replacement for the Vectrosity library's VectorLine: a 2D line of screen-space points with a width and colour.
// Nothing is rendered: Draw records the points drawn (none while the line is not active).
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        public string name;
        public bool active = true;
        internal readonly List<Vector2> drawnPoints = new List<Vector2>();
        internal int drawCount;
        List<Vector2> points;
        Color lineColor = Color.white;
        float width;

        // For copies made by Instantiate.
        VectorLine()
        {
        }

        /// A line through the given points (their count is the line's size).
        public VectorLine(string name, List<Vector2> points, float width)
        {
            this.name = name;
            this.points = points ?? new List<Vector2>();
            this.width = width;
        }

        public List<Vector2> points2 { get { return points; } }

        public Color color
        {
            get { return lineColor; }
            set { lineColor = value; }
        }

        public float lineWidth
        {
            get { return width; }
            set { width = value; }
        }

        public void SetWidth(float width)
        {
            this.width = width;
        }

        public void SetColor(Color color)
        {
            lineColor = color;
        }

        /// Records the line as it would show now: its points while active, nothing while not.
        public void Draw()
        {
            drawnPoints.Clear();
            if (active)
            {
                drawnPoints.AddRange(points);
            }
            drawCount++;
        }
    }
}
