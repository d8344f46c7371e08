/*
 * Scales a ship's turning by the gyro system's health. Start records the full turning value from a
 * Fighter, or failing that a CapitalShip, and passes the ship's Gyro parts to the base class. Each
 * physics step sets turning to that value times Health over MaxHealth, so half health halves
 * turning.
 */
using UnityEngine;

public class GyroSystem : DamageableSystem
{
	private Fighter fighter;
	private CapitalShip capitalShip;

	private float originalTurning;

	private void Start()
	{
        fighter = GetComponent<Fighter>();
        capitalShip = GetComponent<CapitalShip>();
        if (fighter)
        {
            originalTurning = fighter.turningSpeed;
        }
        else if (capitalShip)
        {
            originalTurning = capitalShip.turningTorque;
        }
        
        Gyro[] gyros = transform.GetComponentsInChildren<Gyro>();
        if (gyros != null && gyros.Length > 0)
        {
            systemHealth = 0;
        }
        Initialize(gyros);
	}

	private void FixedUpdate()
	{
        base.FixedUpdate();
        if (fighter)
        {
            fighter.turningSpeed = originalTurning * Health / MaxHealth;
        }
        else if (capitalShip)
        {
            capitalShip.turningTorque = originalTurning * Health / MaxHealth;
        }
	}
}
