using UnityEngine;

/// <summary>
/// Base of the UI root components.
/// </summary>
public class UIBaseBroadcaster : MonoBehaviour
{
}
