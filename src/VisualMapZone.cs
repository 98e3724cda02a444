/*
 * Draws a yellow Width by Height rectangle gizmo centred on the object's position in the editor.
 */
using UnityEngine;

public class VisualMapZone : MonoBehaviour
{
    public int Id;
    public float Width = 100;
    public float Height = 100;

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;

        // Corners are v1 bottom-left, v2 top-left, v3 bottom-right and v4 top-right, all at z 0;
        // position (0,0) with 100 by 100 puts them at plus or minus 50.
        var v1 =
            new Vector3(gameObject.transform.position.x - Width / 2, gameObject.transform.position.y - Height / 2);
        var v2 =
            new Vector3(gameObject.transform.position.x - Width / 2, gameObject.transform.position.y + Height / 2);
        var v3 =
            new Vector3(gameObject.transform.position.x + Width / 2, gameObject.transform.position.y - Height / 2);
        var v4 = new Vector3(gameObject.transform.position.x + Width / 2,
            gameObject.transform.position.y + Height / 2);

        // The four lines trace the left, top, right and bottom edges, closing the outline.
        Gizmos.DrawLine(v1, v2);
        Gizmos.DrawLine(v2, v4);
        Gizmos.DrawLine(v4, v3);
        Gizmos.DrawLine(v3, v1);
    }
}
