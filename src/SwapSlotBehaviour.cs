/*
 * Loads a creature's prefab, named from its id, out of its asset bundle, then moves it onto the
 * PopUp layer.
 */
using UnityEngine;
using System.Collections;

public class SwapSlotBehaviour : MonoBehaviour
{
	[SerializeField] Creature2DProxy _creature = null;
	
	private int _power;

	public IEnumerator Init(string creatureId, int bundleId)
	{
		yield return StartCoroutine(_creature.ChangeAssetCoroutine("Creature_" + creatureId + ".prefab",bundleId));

		_creature.Prefab.gameObject.layer = LayerMask.NameToLayer("PopUp");
	}
}
