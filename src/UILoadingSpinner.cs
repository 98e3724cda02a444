/*
 * Rotates the object about the back axis by factor degrees per second.
 */
using UnityEngine;

public class UILoadingSpinner : MonoBehaviour
{
    public float factor = 500f;

    void Update()
    {
        transform.Rotate(Vector3.back * Time.deltaTime * factor);
    }
}
