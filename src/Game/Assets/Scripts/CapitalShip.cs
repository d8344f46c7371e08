/*
 * Turns the ship with torque about the up axis, scaled by the turn input.
 */
using UnityEngine;

public class CapitalShip : Ship {
    public float turningTorque = 7000.0f;
    void FixedUpdate() {
        base.FixedUpdate();

        if (input == null) {
            return;
        }

        rigidbody.AddTorque(Vector3.up * turningTorque * input.turn * Time.deltaTime);
    }
}
