/*
 * Marks a damageable part as a sensor, adding nothing to DamageTaker.
 */
using UnityEngine;

public class Sensor : DamageTaker {
	
}
