/*
 * Damage-taking part with no members of its own, which GyroSystem collects from a ship's children.
 */
using UnityEngine;

public class Gyro : DamageTaker
{
}
