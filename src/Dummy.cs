/*
 * An empty public class with no members, state or behavior.
 */
using UnityEngine;

public class Dummy {
}
