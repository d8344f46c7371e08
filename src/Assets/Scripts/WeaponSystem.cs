using UnityEngine;
using System.Collections.Generic;

public class WeaponSystem : DamageableSystem {
	// Use this for initialization
	void Start() {
		List<DamageTaker> customTargets = new List<DamageTaker>();
		
		Weapon[] weapons = transform.GetComponentsInChildren<Weapon>();
		foreach (Weapon weapon in weapons) {
			// Search for DamageTaker
			DamageTaker damageTaker = null;
			// Takes the nearest DamageTaker above the weapon. The root itself is never checked,
			// since the loop needs a parent.
			for (Transform t = weapon.transform; t.parent != null && damageTaker == null; t = t.parent) {
				damageTaker = t.GetComponent<DamageTaker>();
			}
			
			// Should only add it once
			if (damageTaker != null && !customTargets.Contains(damageTaker)) {
				customTargets.Add(damageTaker);
			}
		}
		
		// All weapons have their own damage takers
		if (customTargets.Count == weapons.Length) {
			// Disable system target, repairing it does not wield any result.
			systemHealth = 0;
		}
		
		Initialize(customTargets.ToArray());
	}
}
