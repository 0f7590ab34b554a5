using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for UI shadow effects that work on a flat vertex list. ModifyMesh reads the graphic's
/// triangle stream and passes it to ModifyVertices, which does nothing here and is overridden by
/// subclasses. It then rebuilds the mesh. Subclasses create each offset copy with ApplyShadow.
/// </summary>
public class ModifiedShadow : Shadow
{
    /// <summary>
    /// Appends an unchanged copy of verts[start, end) and overwrites the originals with the offset,
    /// recoloured shadow. The shadow therefore sits earlier in the list and is drawn beneath the
    /// copy.
    /// </summary>
    protected void ApplyShadow(List<UIVertex> verts, UnityEngine.Color32 color, int start, int end, float x, float y)
    {
        UIVertex vt;

        var neededCpacity = verts.Count + end - start;
        if (verts.Capacity < neededCpacity)
            verts.Capacity = neededCpacity;

        for (var i = start; i < end; ++i)
        {
            vt = verts[i];
            verts.Add(vt);

            var v = vt.position;
            v.x += x;
            v.y += y;
            vt.position = v;
            var newColor = color;
            if (useGraphicAlpha)
                newColor.a = (byte) ((newColor.a*verts[i].color.a)/255);
            vt.color = newColor;
            verts[i] = vt;
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        var verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        ModifyVertices(verts);

        // The helper must be cleared before adding the stream, or the new triangles would be added
        // to the old ones.
        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }

    public virtual void ModifyVertices(List<UIVertex> verts)
    {

    } 
}
