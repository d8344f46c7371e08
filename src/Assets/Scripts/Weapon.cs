/*
 * Base for weapons: Turret fires child weapons, split by the primary flag.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour {
	public bool loading = false;
	public bool disabledForRepair = false;
	public abstract void Fire();
	public bool primary = true;
}
