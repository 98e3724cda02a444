/*
 * Places a zone object at its X and Y fields, both at Start and on every editor gizmo pass, and
 * outlines a Width by Height rectangle around that point.
 */
using UnityEngine;

public class ZoneBehaviour : MonoBehaviour
{
    public int Id;
    public float X;
    public float Y;
    public float Width = 25;
    public float Height = 25;

    public void Start()
    {        
        gameObject.transform.position = new Vector3(X, Y, 0);
    }

    public void OnDrawGizmos()
    {
        // Drawing gizmos also moves and renames the object, so editing X, Y or Id in the inspector
        // updates it in the scene; its Transform position is overwritten, never read.
        gameObject.transform.position = new Vector3(X, Y, 0);
        gameObject.name = "Zone" + Id;        
        Gizmos.color = Color.yellow;

        // Corners come from X and Y directly; X 10 with Width 25 spans -2.5 to 22.5.
        var v1 = new Vector3(X - Width / 2, Y - Height/2);
        var v2 = new Vector3(X - Width / 2, Y + Height/2);
        var v3= new Vector3(X + Width / 2, Y - Height/2);
        var v4 = new Vector3(X + Width / 2, Y + Height/2);
                
        Gizmos.DrawLine(v1, v2);
        Gizmos.DrawLine(v2, v4);
        Gizmos.DrawLine(v4, v3);
        Gizmos.DrawLine(v3, v1);
    }
}
