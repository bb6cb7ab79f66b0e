// A stand-in for the 2D Toolkit's text mesh: it keeps its text, font and layout values; nothing is drawn.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] float lineSpacing;

    public string text = "";
    public tk2dFontData font;
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public bool kerning;
    public int maxChars = 16;
    public TextAnchor anchor = TextAnchor.LowerLeft;

    public float LineSpacing
    {
        get { return lineSpacing; }
        set { lineSpacing = value; }
    }
}
