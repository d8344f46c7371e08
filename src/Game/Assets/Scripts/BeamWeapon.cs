/*
 * Fires a timed beam. Fire starts it if the weapon has recharged. FixedUpdate raycasts each
 * physics step to draw the beam and damage what it hits. Update ends the beam after beamDuration
 * and starts the recharge. While the beam fires, the nearest Turret above the weapon stays locked.
 */
using UnityEngine;

public class BeamWeapon : Weapon {
    public float rechargeTime;
    public float beamDuration;
    public float damagePerSecond;
    public float maxRange;
    public bool linearDissipation;

    public LineRenderer beamPrefab;
    private LineRenderer beam;
    public Ship ship;

    private float rechargeTimer;
    private float durationTimer;
    private bool firing = false;

    private Ray beamRay;

    private Turret turret;

    // Use this for initialization
    void Start() {
        // The beam renderer is created without a parent, which is why OnDestroy removes it
        // separately.
        beam = Instantiate(beamPrefab, transform.position, transform.rotation) as LineRenderer;
        beam.enabled = false;
        // Starting fully recharged lets the weapon fire at once.
        rechargeTimer = rechargeTime;

        turret = null;
        Transform p = this.transform;
        // Walks from this transform up through its parents to the nearest Turret, if there is one.
        while (turret == null && p != null) {
            turret = p.GetComponent<Turret>();
            p = p.parent;
        }

        ship = transform.root.GetComponent<Ship>();
    }

    // Update is called once per frame
    void Update() {
        rechargeTimer += Time.deltaTime;
        durationTimer += Time.deltaTime;

        if (firing && durationTimer >= beamDuration) {
            if (turret != null) {
                turret.locked = false;
            }
            beam.enabled = false;
            firing = false;
            rechargeTimer = 0;
        }
        beamRay = new Ray(transform.position, transform.forward);
        beam.SetPosition(0, transform.position);
        // loading stays true while the recharge timer is below rechargeTime.
        loading = rechargeTimer < rechargeTime;
    }

    void FixedUpdate() {
        if (firing) {
            beam.enabled = true;

            // Without a hit, the beam ends at maxRange.
            beam.SetPosition(1, beamRay.GetPoint(maxRange));
            RaycastHit hit;
            Physics.Raycast(beamRay, out hit, maxRange);
            if (hit.transform) {
                beam.SetPosition(1, hit.point);

                Transform p = hit.transform;
                DamageTaker damageTaker = p.GetComponent<DamageTaker>();
                // Climbs the parents until a DamageTaker is found, so hitting a child collider
                // damages the part that owns it.
                while (damageTaker == null && p.parent != null) {
                    p = p.parent;
                    damageTaker = p.GetComponent<DamageTaker>();
                }
                if (damageTaker != null) {
                    float damagePerSecondLocal = damagePerSecond;
                    if (linearDissipation) {
                        // Damage falls linearly to zero at maxRange: with maxRange 100, a hit at
                        // 25 does 75% of damagePerSecond.
                        damagePerSecondLocal = damagePerSecond * (1 - hit.distance / maxRange);
                    }
                    // Damage is applied per physics step, so it adds up to damagePerSecond over
                    // each second of contact.
                    damageTaker.Health -= damagePerSecondLocal * Time.fixedDeltaTime;
                    damageTaker.lastHitBy = ship.pilotingPlayer;
                }

                Projectile missile = hit.transform.GetComponent<Projectile>();
                // The beam also removes physical projectiles it touches.
                if (missile && missile.physical) {
                    Destroy(hit.transform.gameObject);
                }
            }
        }
    }

    public override void Fire() {
        // Ignored while the weapon is disabled for repair, still recharging or already firing.
        if (!disabledForRepair && rechargeTimer >= rechargeTime && !firing) {
            if (audio) {
                audio.Play();
            }
            if (turret != null) {
                turret.locked = true;
            }

            firing = true;
            durationTimer = 0.0f;
        }
    }

    void OnDestroy() {
        if (beam) {
            Destroy(beam.gameObject);
        }
    }
}
