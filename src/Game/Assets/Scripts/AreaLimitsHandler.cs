/*
 * Damages any part that leaves this trigger volume. OnTriggerExit adds the part to a list, a
 * repeating timer takes health from every listed part, and OnTriggerEnter takes the part off the
 * list again. Each pilot is warned once on leaving, and can be warned again only after all of that
 * pilot's parts are back inside.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AreaLimitsHandler : MonoBehaviour {
    private Messaging messaging;
    List<DamageTaker> damageTakersOutside = new List<DamageTaker>();
    List<Player> playersOutside = new List<Player>();
    public float damageOutsidePerSecond = 5.0f;
    public float damageInterval = 1.0f;
    void Start() {
        GameObject main = GameObject.Find("Main");
        messaging = main.GetComponent<Messaging>();
        // The first tick comes after damageInterval seconds, then one follows every damageInterval
        // seconds.
        InvokeRepeating("DamageUpdate", damageInterval, damageInterval);
    }

    static bool IsNull(DamageTaker dt) {
        return dt == null;
    }

    void DamageUpdate() {
        // Drops parts destroyed since the last tick, because Unity objects compare equal to null
        // once destroyed.
        damageTakersOutside.RemoveAll(IsNull);
        foreach (DamageTaker dt in this.damageTakersOutside) {
            // Scaled by the interval so the rate stays per second: 5 per second with a 0.5 s
            // interval takes 2.5 each tick.
            dt.Health -= damageOutsidePerSecond * damageInterval;
        }
    }

    void OnTriggerEnter(Collider other) {
        DamageTaker dt = other.GetComponent<DamageTaker>();
        if (dt != null) {
            damageTakersOutside.Remove(dt);
            Player pilot = dt.transform.root.GetComponent<Ship>().pilotingPlayer;
            if (pilot != null) {
                bool allInside = true;
                // The pilot counts as back inside only when no remaining outside part belongs to a
                // ship with the same pilot.
                foreach (DamageTaker outside in this.damageTakersOutside) {
                    if (pilot == outside.transform.root.GetComponent<Ship>().pilotingPlayer) {
                        allInside = false;
                        break;
                    }
                }
                if (allInside) {
                    playersOutside.Remove(pilot);
                }
            }
        }

    }

    void OnTriggerExit(Collider other) {
        DamageTaker dt = other.GetComponent<DamageTaker>();
        if (dt != null) {
            damageTakersOutside.Add(dt);
            Player pilot = dt.transform.root.GetComponent<Ship>().pilotingPlayer;
            if (pilot != null && !playersOutside.Contains(pilot)) {
                messaging.SendTo("Warning, leaving safe area, micrometeoroid damage imminent!", pilot.networkView.viewID);
                playersOutside.Add(pilot);
            }
        }
    }
}
