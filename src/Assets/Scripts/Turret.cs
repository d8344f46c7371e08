using UnityEngine;

public class Turret : MonoBehaviour {
	public float angleConstraintCw = 180; // Turret can turn clock-wise
	public float angleConstraintCcw = 180; // Turret can turn counter clock-wise
	public float turningSpeed = 360;
	public float fireAngle = 5;
	public bool locked;
	public ShipInput input;
	private Weapon[] weapons;

	// Use this for initialization
	void Start() {
		weapons = GetComponentsInChildren<Weapon>();
	} 

	void FixedUpdate() {
		// Empty input should be setup be ship input class
		if (input == null || locked)
			return;

		// find the intersection of the forward vector of the screen with this height
		Ray r = input.pointerRay;
		// Distance along the pointer ray to the turret's height. Origin y 20, direction y -0.5 and
		// turret y 0 give 40.
		float dist = (transform.position.y - r.origin.y) / r.direction.y;
		Vector3 target = r.origin + (dist * r.direction);
		target.y = transform.position.y;
		
		// Where is the direction
		Vector3 direction = target - transform.position;
		if (direction == Vector3.zero)
			direction = transform.forward; // if input is disabled forwards is good enough
		
		// What is the direction relative to the parent
		Vector3 relativeDirection = transform.parent.InverseTransformDirection(direction.normalized);
		
		// See where we would end up next frame
		Quaternion newRot = Quaternion.RotateTowards(transform.localRotation, Quaternion.LookRotation(relativeDirection, Vector3.up), turningSpeed * Time.deltaTime);
		
		// Check rotation constrains
		if (angleConstraintCw != angleConstraintCcw) { // Same constraings allow to move whole circle.
			if (Mathf.DeltaAngle(newRot.eulerAngles.y, angleConstraintCw) > 0 &&
				Mathf.DeltaAngle(newRot.eulerAngles.y, angleConstraintCcw) < 0) // Calculate whether we are outside of the rotation constrians
				transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, newRot.eulerAngles.y, transform.localRotation.eulerAngles.z);
		} else {
			transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, newRot.eulerAngles.y, transform.localRotation.eulerAngles.z);
		}

		// Do we have to fire
		if (input.GetButton(ShipInput.Button.Fire) && Vector3.Angle(direction, transform.forward) < fireAngle) {
			foreach (Weapon weapon in weapons) {
				if (weapon.primary) {
					weapon.Fire();
				}
			}
		}		
		
		// Do we have to fire
		if (input.GetButton(ShipInput.Button.Secondary) && Vector3.Angle(direction, transform.forward) < fireAngle) {
			foreach (Weapon weapon in weapons) {
				if (!weapon.primary) {
					weapon.Fire();
				}
			}
		}
	}
	
	protected void OnHealthReachedZero(Object[] parameters) {
		Transform victim = parameters[0] as Transform;
		// Only parts below the ship root are disabled, never the whole ship.
		if (transform.IsChildOf(victim) && victim != transform.root) { // Avoid crash
			victim.gameObject.SetActiveRecursively(false);
		}
	}
}
