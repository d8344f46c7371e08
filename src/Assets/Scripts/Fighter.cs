/*
 * Drives a fighter from its input. Update fires the primary or secondary weapons while their
 * buttons are held. FixedUpdate turns the ship about its vertical axis toward the point where the
 * pointer ray meets the y = 0 plane.
 */
using UnityEngine;

public class Fighter : Ship {
    private Weapon[] weapons;
    public float turningSpeed = 360.0f;

    // Use this for initialization
    void Start() {
        base.Start();
        weapons = GetComponentsInChildren<Weapon>();
    }

    // Update is called once per frame
    void Update() {
        if (input == null) {
            return;
        }

        if (input.GetButton(ShipInput.Button.Fire)) {
            foreach (Weapon w in weapons) {
                if (w.primary) {
                    w.Fire();
                }
            }
        }

        if (input.GetButton(ShipInput.Button.Secondary)) {
            foreach (Weapon w in weapons) {
                if (!w.primary) {
                    w.Fire();
                }
            }
        }
    }

    public void FixedUpdate() {
        base.FixedUpdate();

        if (input == null) {
            return;
        }

        // http://answers.unity3d.com/questions/13501/how-can-i-determine-where-a-ray-will-intersect-with.html
        Ray mouseRay = input.pointerRay;
        // Solves origin.y + t * direction.y = 0 for the distance along the ray.
        float t = -mouseRay.origin.y / mouseRay.direction.y;
        Vector3 hitPoint = mouseRay.origin + t * mouseRay.direction;
        Vector3 dif = hitPoint - transform.position;

        // Vector3.Angle returns 0 to 180, so the side of the offset along x supplies the sign,
        // giving a signed heading.
        float ang = Vector3.Angle(Vector3.forward, dif);
        if (dif.x < 0.0f) {
            ang = -ang;
        }

        // The shortest signed turn from the current heading, between -180 and 180.
        float truncatedDif = Mathf.DeltaAngle(transform.eulerAngles.y, ang);

        // When the remaining turn fits within one step's turning allowance, the heading snaps to
        // the target and the spin about y stops. Otherwise the spin is set in the direction of the
        // target.
        if (turningSpeed * Time.deltaTime > Mathf.Abs(truncatedDif)) {
            rigidbody.angularVelocity = new Vector3(
                rigidbody.angularVelocity.x,
                0.0f,
                rigidbody.angularVelocity.z);
            transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, ang, transform.rotation.eulerAngles.z);
        }
        else {
            rigidbody.angularVelocity = new Vector3(
                rigidbody.angularVelocity.x,
                Mathf.Sign(truncatedDif) * turningSpeed * Time.deltaTime,
                rigidbody.angularVelocity.z);
        }
    }

    void OnDestroy() {
        base.OnDestroy();
    }
}
