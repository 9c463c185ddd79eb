/*
 * Recolours a UI graphic's vertices with a two-colour gradient along Y or X. Each pass first finds
 * the vertex extent on the chosen axis, then gives every vertex a blend factor equal to its
 * normalised position minus Offset. Color32.Lerp clamps that factor to 0..1, so Offset shifts
 * where the blend band sits and can push part of the graphic to a flat colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseVertexEffect
{
    [SerializeField]
    public Type GradientType;
    [Range(-1.5f, 1.5f)]
    [SerializeField]
    public float Offset;
    [SerializeField]
    private Color32 StartColor = Color.white;
    [SerializeField]
    private Color32 EndColor = Color.black;

    public override void ModifyVertices(List<UIVertex> _vertexList)
    {
        if (!IsActive() || _vertexList.Count == 0)
        {
            return;
        }
        int count = _vertexList.Count;
        // Vertical lerps from EndColor to StartColor, so the top gets StartColor; Horizontal lerps
        // the other way, so the left edge gets StartColor.
        switch (GradientType)
        {
            case Type.Vertical:
                float ymin = _vertexList[0].position.y;
                float ymax = _vertexList[0].position.y;
                float y = 0;
                // Bounds start at vertex 0, so the scan covers the rest.
                for (int i = count - 1; i >= 1; i--)
                {
                    y = _vertexList[i].position.y;
                    // The else-if is enough because both bounds start at vertex 0's value.
                    if (y > ymax)
                    {
                        ymax = y;
                    }
                    else if (y < ymin)
                    {
                        ymin = y;
                    }
                }
                // If all vertices share one y, all blend as the bottom does.
                float baseHeight = ymax > ymin ? 1 / (ymax - ymin) : 0;       // top = 1, bottom = 0
                for (int i = count - 1; i >= 0; i--)
                {
                    UIVertex vt = _vertexList[i];
                    // Example: ymin 0, ymax 100, a vertex at y 75 and Offset 0.25 give a factor of
                    // 0.75 - 0.25 = 0.5, halfway between the colours.
                    vt.color = Color32.Lerp(EndColor, StartColor, ((vt.position.y - ymin) * baseHeight) - Offset);
                    _vertexList[i] = vt;
                }
                break;

            case Type.Horizontal:
                float xmin = _vertexList[0].position.x;
                float xmax = _vertexList[0].position.x;
                float x = 0;
                for (int i = count - 1; i >= 1; i--)
                {
                    x = _vertexList[i].position.x;
                    if (x > xmax)
                    {
                        xmax = x;
                    }
                    else if (x < xmin)
                    {
                        xmin = x;
                    }
                }
                // A zero width gives factor 0 minus Offset, so every vertex gets the same colour.
                float baseWidth = xmax > xmin ? 1 / (xmax - xmin) : 0;
                for (int i = count - 1; i >= 0; i--)
                {
                    UIVertex vt = _vertexList[i];
                    vt.color = Color32.Lerp(StartColor, EndColor, ((vt.position.x - xmin) * baseWidth) - Offset);
                    _vertexList[i] = vt;
                }
                break;

            default:
                break;
        }
    }

    public enum Type
    {
        Vertical,
        Horizontal
    }
}
