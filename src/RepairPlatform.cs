/*
 * Heals damage takers inside a trigger volume at a fixed interval and disables their weapons while
 * they are inside. The trigger enter and exit handlers keep the list, and a repeating DamageUpdate
 * prunes destroyed entries and then adds health.
 */
using UnityEngine;
using System.Collections.Generic;

public class RepairPlatform : MonoBehaviour {
	List<DamageTaker> damageTakersInside = new List<DamageTaker>();
	
	public float repairedDamagePerSecond = 5;
	public float repairInterval = 1;

	private static bool IsNull(DamageTaker dt) { return dt == null; }
	
	void Start () {
		InvokeRepeating("DamageUpdate", repairInterval, repairInterval);
	}
	
	void DamageUpdate()
	{
		// Destroyed Unity objects compare equal to null, so takers destroyed while inside are
		// dropped before they are healed.
		damageTakersInside.RemoveAll(IsNull);
		foreach (DamageTaker dt in damageTakersInside)
		{
			// Scaling by the interval keeps the rate per second: 5 per second, applied every 2
			// seconds, adds 10 each time.
			dt.Health += repairedDamagePerSecond * repairInterval;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		DamageTaker dt = other.GetComponent<DamageTaker>();
		if (dt != null)
		{
			damageTakersInside.Add(dt);
			foreach (Weapon w in other.GetComponentsInChildren<Weapon>())
				w.disabledForRepair = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		DamageTaker dt = other.GetComponent<DamageTaker>();
		if (dt != null)
		{
			damageTakersInside.Remove(dt);
			foreach (Weapon w in other.GetComponentsInChildren<Weapon>())
				w.disabledForRepair = false;
		}
	}
}
