/*
 * Ties ship thrust to the combined health of the ship's Engine parts. When they are all gone,
 * thrust drops to zero and drag rises.
 */
using UnityEngine;

public class EngineSystem : DamageableSystem {
    Ship ship;

    public float enginesOutDrag = 1.0f;

    void Start() {
        ship = GetComponent<Ship>();

        Engine[] engines = transform.GetComponentsInChildren<Engine>();
        // With engines present, the system's own health is 0, so the ratio depends only on the
        // engines: two engines of 100, one at 50, give 150/200 = 0.75.
        if (engines != null && engines.Length > 0) {
            systemHealth = 0.0f;
        }
        Initialize(engines);
    }

    // Update is called once per frame
    void FixedUpdate() {
        base.FixedUpdate();
        ship.forceMultiplier = this.Health / this.MaxHealth;
        if (Health <= 0) {
            ship.forceMultiplier = 0.0f;
            rigidbody.drag = enginesOutDrag;
        }
    }
}
