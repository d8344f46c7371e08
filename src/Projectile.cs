/*
 * Counts a projectile's life down and removes it at its first collision with anything but another
 * projectile, or when its time runs out, when a shell with a burst radius first damages what lies
 * within it. The spent flag lets only the first of these paths act. Damage goes to the nearest
 * DamageTaker on the hit collider or its ancestors, and each one is hit at most once per burst,
 * which also records this projectile's owner as the last attacker.
 */
using UnityEngine;
using System.Collections.Generic;

public class Projectile : MonoBehaviour
{
	public bool physical = false;
	public float timeToLive = 2;
	public float damage = 10;
	public float burstRadius = 0; // flak bursts when its time runs out
	public Player owner;
	private bool spent = false;
	
	void Update()
	{
		timeToLive -= Time.deltaTime;
		if (timeToLive > 0 || spent)
			return;
		spent = true;
		if (burstRadius > 0)
		{
			List<DamageTaker> damaged = new List<DamageTaker>();
			foreach (Collider c in Physics.OverlapSphere(transform.position, burstRadius))
			{
				DamageTaker dt = FindDamageTaker(c.transform);
				if (dt && !damaged.Contains(dt))
				{
					damaged.Add(dt);
					Hit(dt);
				}
			}
		}
		Destroy(gameObject);
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// Contact with another projectile is ignored, so shells that touch keep flying.
		if (spent || collision.gameObject.GetComponent<Projectile>())
			return;
		spent = true;
		DamageTaker dt = FindDamageTaker(collision.transform);
		if (dt)
			Hit(dt);
		Destroy(gameObject);
	}
	
	static DamageTaker FindDamageTaker(Transform t)
	{
		while (t && !t.GetComponent<DamageTaker>())
			t = t.parent;
		return t ? t.GetComponent<DamageTaker>() : null;
	}
	
	void Hit(DamageTaker dt)
	{
		dt.lastHitBy = owner;
		dt.Health -= damage;
	}
}
