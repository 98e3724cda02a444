/*
 * Contract for objects that react to a swipe given as a 2D direction vector.
 */
using UnityEngine;

public interface IPVPTouchable
{
    void Swipe(Vector2 direction);
}
