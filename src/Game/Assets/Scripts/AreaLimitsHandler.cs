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
        GameObject ps = GameObject.Find("Main");
        messaging = ps.GetComponent<Messaging>();
        InvokeRepeating("DamageUpdate", damageInterval, damageInterval);
    }

    static bool IsNull(DamageTaker dt) {
        return dt == null;
    }

    void DamageUpdate() {
        damageTakersOutside.RemoveAll(IsNull);
        foreach (DamageTaker dt in this.damageTakersOutside) {
            dt.Health -= damageOutsidePerSecond * damageInterval;
        }
    }

    void OnTriggerEnter(Collider other) {
        DamageTaker dt = other.GetComponent<DamageTaker>();
        if (dt != null) {
            damageTakersOutside.Remove(dt);
            Player pp = dt.transform.root.GetComponent<Ship>().pilotingPlayer;
            if (pp != null) {
                bool found = true;
                foreach (DamageTaker dtt in this.damageTakersOutside) {
                    if (pp == dtt.transform.root.GetComponent<Ship>().pilotingPlayer) {
                        found = false;
                        break;
                    }
                }
                if (found) {
                    playersOutside.Remove(pp);
                }
            }
        }

    }

    void OnTriggerExit(Collider other) {
        DamageTaker dt = other.GetComponent<DamageTaker>();
        if (dt != null) {
            damageTakersOutside.Add(dt);
            Player pp = dt.transform.root.GetComponent<Ship>().pilotingPlayer;
            if (pp != null && !playersOutside.Contains(pp)) {
                messaging.SendTo("Warning, leaving safe area, micrometeoroid damage imminent!", pp.networkView.viewID);
                playersOutside.Add(pp);
            }
        }
    }
}
