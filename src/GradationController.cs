/*
 * UI mesh effect that paints each quad of a UI graphic with two colours. ModifyMesh pulls the
 * vertices out as a triangle stream, recolours them in place and rebuilds the mesh from the same
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// グラデーション処理
/// </summary>
public class GradationController : BaseMeshEffect
{

    public Color colorTop = Color.white;
    public Color colorBottom = Color.white;

    /// <summary>
    ///頂点情報を変更する
    /// </summary>
    /// <param name="vh"></param>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        var vertices = new List<UIVertex>();
        vh.GetUIVertexStream(vertices);
        Gradation(vertices);
        vh.Clear();
        vh.AddUIVertexTriangleStream(vertices);
    }

    private void Gradation(List<UIVertex> vertices)
    {
        for (int i = 0; i < vertices.Count; ++i)
        {
            var vertex = vertices[i];
            // The stream holds six vertices per quad (two triangles). Positions 0, 1 and 5 of each
            // group get colorTop, and 2, 3 and 4 get colorBottom.
            vertex.color = ((i % 6 == 0) || (i % 6 == 1) || (i % 6 == 5)) ? colorTop : colorBottom;
            vertices[i] = vertex;
        }
    }

}
