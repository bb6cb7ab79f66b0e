// A stand-in for the Vectrosity line-drawing library: a VectorLine keeps its points, material,
// width, colour and sorting; Draw3D draws nothing and keeps the last line drawn.
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous
    }

    public class VectorLine
    {
        // The line drawn most recently, for tests to read.
        public static VectorLine lastDrawn;

        public string name;
        public Vector3[] points3;
        public Material material;
        public float lineWidth;
        public LineType lineType;
        public int sortingLayerID;
        public int sortingOrder;

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
        {
            this.name = name;
            points3 = points;
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
            color = Color.white;
        }

        public Color color { get; private set; }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        public void Draw3D()
        {
            lastDrawn = this;
        }
    }
}
