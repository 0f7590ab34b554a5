using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a UI outline as rings of shadow copies of the graphic's vertices. Ring i, for i from 1 to
/// circleCount, sits at i/circleCount of effectDistance. It has firstSample + (i-1)*sampleIncrement
/// copies spread evenly around that ellipse. Each copy is produced by ModifiedShadow.ApplyShadow.
/// </summary>
public class CircleOutline : ModifiedShadow
{
    [SerializeField] private int m_circleCount = 2;
    [SerializeField] private int m_firstSample = 4;
    [SerializeField] private int m_sampleIncrement = 2;

    public int circleCount
    {
        get { return m_circleCount; }
        set
        {
            // The setters raise values below their minimum to that minimum and mark the vertices
            // dirty so the outline is rebuilt. The serialized fields themselves are not clamped.
            m_circleCount = Mathf.Max(value, 1);
            if (graphic != null) graphic.SetVerticesDirty();
        }
    }

    public int firstSample
    {
        get { return m_firstSample; }
        set
        {
            m_firstSample = Mathf.Max(value, 2);
            if (graphic != null) graphic.SetVerticesDirty();
        }
    }

    public int sampleIncrement
    {
        get { return m_sampleIncrement; }
        set
        {
            m_sampleIncrement = Mathf.Max(value, 1);
            if (graphic != null) graphic.SetVerticesDirty();
        }
    }

    public override void ModifyVertices(List<UIVertex> verts)
    {
        if (!IsActive())
            return;

        // The copy count is an arithmetic series. With the defaults the rings have 4 and 6
        // samples: (4*2 + 2*1)*2/2 = 10. Capacity reserves that many copies plus the original set.
        int vertexCount = (m_firstSample*2 + m_sampleIncrement*(m_circleCount - 1))*m_circleCount/2;
        verts.Capacity = verts.Count*(vertexCount + 1);

        int start = verts.Count;

        int startIndex = 0; //start with the original vertex

        int samples = m_firstSample;

        //add for each pass a new shadow circle around the original elements
        float distanceX = effectDistance.x/circleCount;
        float distanceY = effectDistance.y/circleCount;

        for (int i = 1; i <= m_circleCount; i++)
        {
            var circleX = distanceX*i;
            var circleY = distanceY*i;
            var angleStep = Mathf.PI*2f/samples;
            // (i%2) turns odd rings by half a step so neighbouring rings interleave. Ring 1 with 4
            // samples starts at 45 degrees; ring 2 with 6 samples starts at 0.
            var angle = (i%2)*angleStep*0.5f;

            for (var j = 0; j < samples; j++)
            {
                // Each ApplyShadow call turns the block [startIndex, endIndex) into a shifted
                // shadow and appends the unshifted vertices after it. Stepping by the original
                // count therefore always reaches the newest unshifted block, and the real graphic
                // ends up last, drawn on top.
                var endIndex = startIndex + start;
                ApplyShadow(verts, effectColor, startIndex, endIndex, circleX * Mathf.Cos(angle), circleY * Mathf.Sin(angle));
                startIndex = endIndex;
                angle += angleStep;
            }

            samples += m_sampleIncrement;
        }
    }
}
