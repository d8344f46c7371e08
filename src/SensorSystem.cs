using UnityEngine;

public class SensorSystem : DamageableSystem {
	
	// Use this for initialization
	void Start () {
		Sensor[] sensors = transform.GetComponentsInChildren<Sensor>();
		if (sensors != null && sensors.Length > 0) {
			systemHealth = 0; // start off inactive
		}
		Initialize(sensors);
	}
	
	/// <summary>
	/// Hides the base FixedUpdate, so the base call here must stay.
	/// </summary>
	void FixedUpdate(){
		base.FixedUpdate();
	}
}
