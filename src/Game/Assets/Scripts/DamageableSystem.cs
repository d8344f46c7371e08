/*
 * Sums a ship system's health: its own systemHealth plus the Health of each part passed to
 * Initialize. Initialize must run before the totals are meaningful.
 */
using UnityEngine;

public class DamageableSystem : MonoBehaviour {

    private float m_maxHealth;
    private float m_Health;

    public float systemHealth = 100.0f;
    private float maxSystemHealth = 100.0f;

    DamageTaker[] damageTakers;

    public float MaxHealth {
        get { return m_maxHealth; }
    }

    public float Health {
        get { return m_Health; }
    }

    protected virtual void Initialize(DamageTaker[] damageTakers) {
        this.damageTakers = damageTakers;
        // Example: a systemHealth of 100 and two parts of 100 give a MaxHealth of 300.
        m_maxHealth = systemHealth;

        if (damageTakers != null && damageTakers.Length > 0) {
            foreach (DamageTaker dt in damageTakers) {
                m_maxHealth += dt.MaxHealth;
            }
        }
        m_Health = m_maxHealth;
        // From now on, systemHealth is clamped between 0 and this starting value.
        maxSystemHealth = systemHealth;
    }

    // Update is called once per frame
    protected virtual void FixedUpdate() {
        if (systemHealth < 0.0f) {
            systemHealth = 0.0f;
        }
        if (systemHealth > maxSystemHealth) {
            systemHealth = maxSystemHealth;
        }
        m_Health = systemHealth;

        if (damageTakers != null && damageTakers.Length > 0) {
            foreach (DamageTaker dt in damageTakers) {
                m_Health += dt.Health;
            }
        }
        if (m_Health < 0.0f) {
            m_Health = 0.0f;
        }
    }
}
