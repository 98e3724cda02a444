/*
 * Marks a map level's position in the editor with a magenta sphere of radius 25.
 */
using UnityEngine;

public class VisualMapGameLevel : MonoBehaviour
{
    public int Id;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;                 
        Gizmos.DrawSphere(transform.position, 25);
    }
}
