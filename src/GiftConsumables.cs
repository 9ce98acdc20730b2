/*
 * Wraps one integer fc, parsed from JSON for starter-pack gift maps.
 */
using UnityEngine;

public class GiftConsumables {

	public int fc;
}
