/*
 * When a part of the ship reaches zero health, an Engine inside that part deactivates the part,
 * unless the part is the ship's root.
 */
using UnityEngine;
using System;

public class Engine : DamageTaker {
    protected void OnHealthReachedZero(UnityEngine.Object[] parameters) {
        Transform t = parameters[0] as Transform;
        if (transform.IsChildOf(t) && t != transform.root) {
            t.gameObject.SetActiveRecursively(false);
        }
    }
}
