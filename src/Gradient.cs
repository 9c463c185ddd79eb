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
        int num = _vertexList.Count;
        switch (GradientType)
        {
            case Type.Vertical:
                float ymin1 = (_vertexList[0]).position.y;
                float ymax1 = (_vertexList[0]).position.y;
                float t1 = 0;
                // Bounds start at vertex 0, so the scan covers the rest.
                for (int i1 = num - 1; i1 >= 1; i1--)
                {
                    t1 = (_vertexList[i1]).position.y;
                    if (t1 > ymax1)
                    {
                        ymax1 = t1;
                    }
                    else if (t1 < ymin1)
                    {
                        ymin1 = t1;
                    }
                }
                // If all vertices share one y, all blend as the bottom does.
                float baseHeight = ymax1 > ymin1 ? 1 / (ymax1 - ymin1) : 0;       // top = 1, bottom = 0
                for (int i2 = num - 1; i2 >= 0; i2--)
                {
                    UIVertex vt = _vertexList[i2];
                    // Offset shifts the blend point; the lerp result is clamped, so shifted values
                    // saturate at an end colour.
                    vt.color = Color32.Lerp(EndColor, StartColor, ((vt.position.y - ymin1) * baseHeight) - Offset);
                    _vertexList[i2] = vt;
                }
                break;

            case Type.Horizontal:
                float xmin1 = (_vertexList[0]).position.x;
                float xmax1 = (_vertexList[0]).position.x;
                float t2 = 0;
                for (int i1 = num - 1; i1 >= 1; i1--)
                {
                    t2 = (_vertexList[i1]).position.x;
                    if (t2 > xmax1)
                    {
                        xmax1 = t2;
                    }
                    else if (t2 < xmin1)
                    {
                        xmin1 = t2;
                    }
                }
                float baseHeight1 = xmax1 > xmin1 ? 1 / (xmax1 - xmin1) : 0;
                for (int i2 = num - 1; i2 >= 0; i2--)
                {
                    UIVertex vt = _vertexList[i2];
                    vt.color = Color32.Lerp(StartColor, EndColor, ((vt.position.x - xmin1) * baseHeight1) - Offset);
                    _vertexList[i2] = vt;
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
