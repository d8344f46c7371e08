/*
 * Holds the health of one damageable part. Setting Health on the peer that owns the ship's network
 * view does not store the value. Instead it clamps the value, may pick a random ship system to
 * hit, and sends the result both to the other peers by RPC and to the local Ship. m_health changes
 * only in SetHealthFromMessage, which also announces when health reaches zero.
 */
using UnityEngine;
using System;

public class DamageTaker : MonoBehaviour {
    private Ship ship;
    private Player m_lastHitBy;
    private object lockThis = new object();

    private float m_health = 100.0f;
    private float m_previoushealth = 100.0f;

    public float m_maxHealth = 100.0f;

    // Use this for initialization
    void Start() {
        m_health = m_maxHealth;
        ship = transform.root.GetComponent<Ship>();
    }

    public float Health {
        get {
            return m_health;
        }
        set {
            NetworkView nv = null;
            if (transform != null) {
                nv = transform.root.GetComponent<NetworkView>();
            }

            // Peers that do not own the ship ignore writes.
            if (nv == null || !nv.isMine) {
                return;
            }
            m_previoushealth = m_health;

            float hitDisplacement = 0.0f;
            int affectedSystemID = 0;
            // Only for the ship's root part: it picks a random index over all DamageableSystemID
            // values, and for a nonzero index draws a random displacement within the health
            // change. Example: going from 100 to 70 is 30 damage, giving a value between 0 and 30.
            if (ship.transform == transform) {
                affectedSystemID = UnityEngine.Random.Range(0, Enum.GetValues(typeof(Ship.DamageableSystemID)).Length);
                if (affectedSystemID != 0) {
                    float damage = m_previoushealth - value;
                    if (value >= 0) {
                        hitDisplacement = UnityEngine.Random.Range(0.0f, damage);
                    }
                    else {
                        hitDisplacement = UnityEngine.Random.Range(damage, 0.0f);
                    }
                }
            }
            // The value is clamped to the range 0 to m_maxHealth, so a write of -20 sends 0.
            float clampedHealth = value;
            if (clampedHealth < 0.0f) {
                clampedHealth = 0.0f;
            }
            else if (clampedHealth > m_maxHealth) {
                clampedHealth = m_maxHealth;
            }
            // Nothing is sent when health stays the same and no displacement was drawn.
            if (clampedHealth != m_previoushealth || hitDisplacement != 0.0f) {
                nv.RPC("SetHealthOfDamageTakerIn", RPCMode.Others, gameObject.name, clampedHealth, affectedSystemID, hitDisplacement);
                ship.SetHealthOfDamageTakerIn(this.gameObject.name, clampedHealth, affectedSystemID, hitDisplacement);
            }
        }
    }

    public float MaxHealth {
        get {
            return m_maxHealth;
        }
        set {
            m_maxHealth = value;
        }
    }

    public Player lastHitBy {
        get {
            return m_lastHitBy;
        }
        set {
            m_lastHitBy = value;
        }
    }

    public void SetHealthFromMessage(float newHealth) {
        lock (lockThis) {
            m_previoushealth = m_health;
            m_health = newHealth;
            // Fires only on the change from nonzero to zero, so repeated zero updates do not
            // announce it again. Receivers get this transform and the last attacker.
            if (m_health == 0.0f && m_previoushealth != 0.0f) {

                transform.root.BroadcastMessage("OnHealthReachedZero", new UnityEngine.Object[] { transform, m_lastHitBy }, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
