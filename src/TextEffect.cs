/*
 * Rotates each character quad of the attached UI Text about its own center during mesh generation,
 * and each frame advances the angle and marks the Text dirty so the mesh is rebuilt. Outside the
 * band from 350 through 0 to 10 degrees the angle races at 800 per second; inside it creeps at 10
 * per second. The result is a quick spin followed by a roughly two-second pause near upright.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
//テキストを回転させるaddComponent用
public class TextEffect : BaseMeshEffect
{
	private Text _text;
    private float angle = 50f;

    public Text Text
    {
        get
        {
            // Looks up the Text on first access and caches it.
            return _text ?? (_text = GetComponent<Text>());
        }
    }

    public override void ModifyMesh(VertexHelper verts)
    {
        List<UIVertex> vertexList = new List<UIVertex>();
        verts.GetUIVertexStream(vertexList);
        modify(ref vertexList);
        verts.Clear();
        verts.AddUIVertexTriangleStream(vertexList);
    }

    void modify(ref List<UIVertex> vertexList)
    {
        int count = vertexList.Count;
        // Each character is taken as six vertices; vertices i and i+3 are opposite corners of the
        // quad, so their midpoint is the pivot.
        for (int i = 0; i < count; i += 6)
        {
            UIVertex uiVertex = vertexList[i];
            UIVertex uiVertex2 = vertexList[i + 3];

            Vector2 center = Vector2.Lerp(uiVertex.position, uiVertex2.position, 0.5f);

            for (int j = 0; j < 6; j++)
            {
                UIVertex vertex = vertexList[i + j];
                Vector3 dis = vertex.position - (Vector3)center;
                // Rotates the offset from the pivot counterclockwise by angle degrees; the
                // offset's z is dropped, so z becomes zero.
                Vector2 post = new Vector2(dis.x * Mathf.Cos(angle * Mathf.Deg2Rad) - dis.y * Mathf.Sin(angle * Mathf.Deg2Rad), dis.x * Mathf.Sin(angle * Mathf.Deg2Rad) + dis.y * Mathf.Cos(angle * Mathf.Deg2Rad));

                vertex.position = post + center;
                vertexList[i + j] = vertex;
            }
        }
    }

    void Update()
    {
        //文字を回転させる
        if (this.angle <= 10f || this.angle >= 350f)
        {
            this.angle += 10f * Time.deltaTime;
            this.angle %= 360;

        }
        else
        {
            this.angle += 800f * Time.deltaTime;
            this.angle %= 360;
            // If a fast step lands in the band, the angle is pinned at 350 so the slow phase
            // starts from the same place: 340 plus a 16-degree step gives 356, reset to 350.
            if (this.angle <= 10f || this.angle >= 350)
            {
                this.angle = 350;
            }
        }

        // Marks the Text dirty so ModifyMesh runs again with the new angle.
        Text.SetAllDirty();
    }
}
