/*
 * Single-method contract for handing a text message to a receiver.
 */
using UnityEngine;

public interface Reporter {
   void Say(string what);
}
