/*
 * Fires volleys of physics projectiles from a weapon mount. Fire starts a volley once the reload
 * timer has run and repair has not disabled the weapon. Update then calls spawnProjectile, either
 * once per timeBetweenProjectiles interval or for the whole volley in one frame when that interval
 * is zero. Every call counts toward numOfShots, but a projectile is only launched with a chance
 * equal to the ship weapon system's health fraction. When the volley completes, the reload timer
 * restarts and any turret that lockedWhileFiring locked is unlocked.
 */
using UnityEngine;

public class ProjectileWeapon : Weapon {
	public Rigidbody projectilePrefab;
	public float muzzleVelocity;
	public float timeBetweenShots;
	public float timeBetweenProjectiles;
	public int numOfShots = 1;
	public float scatterAngle;
	public bool spray;
	public bool flak;
	
	public bool lockedWhileFiring;
	
	private float shotTimer;
	
	private float projectileTimer;
	private int shotsFired;
	private bool firing;
	
	private Turret turret;
	
	public Ship ship;
	
	void Start(){
		// Starting the timer at full lets the weapon fire at once instead of waiting through one
		// reload.
		shotTimer = timeBetweenShots;
		
		Transform t = transform;
		// Searches upward from the parent until a Turret is found or the hierarchy ends; turret
		// stays null if there is none, and both lock sites check for that.
		turret = t.parent.GetComponent<Turret>();
		while(!turret && t.parent){
			t = t.parent;
			turret = t.GetComponent<Turret>();
		}
		
		ship = transform.root.GetComponent<Ship>();
	}
	
	void Update(){
		shotTimer += Time.deltaTime;
		projectileTimer += Time.deltaTime;
		
		if(firing){
			if(timeBetweenProjectiles > 0 && projectileTimer >= timeBetweenProjectiles){
				spawnProjectile();
			}
			else if(timeBetweenProjectiles == 0){
				for(int i = 0; i < numOfShots; i++){
					spawnProjectile();
				}
			}
		}
		
		if(shotTimer < timeBetweenShots)
			loading = true;
		else
			loading = false;
	}
	
	public override void Fire () {
		if(!disabledForRepair && shotTimer >= timeBetweenShots && !firing){
			if(lockedWhileFiring && turret != null){
				turret.locked = true;
			}
			firing = true;
		}
	}

	public void spawnProjectile () {
		float random = Random.value;
		// The health fraction acts as a misfire chance: at 30 of 100 health, about 70% of attempts
		// launch nothing, yet they still count toward the volley and reset the projectile timer.
		float ratio = ship.weaponSystem.Health/ship.weaponSystem.MaxHealth;
		if(random <= ratio){

			
			Quaternion angle = transform.rotation;
			
			if(spray){
				// Spreads spray shots evenly around the barrel: with scatterAngle 30 and
				// numOfShots 3 the tick is 10, so shots 0, 1 and 2 get yaw offsets of -10, 0 and
				// +10.
				float scatterAngleTick = scatterAngle / numOfShots;
				float thisTick = (shotsFired * scatterAngleTick) - (((numOfShots - 1) * scatterAngleTick)/2);
				angle.eulerAngles = 
					new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + thisTick, transform.eulerAngles.z);
			}
			else
				angle.eulerAngles = 
					new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + Random.Range(-scatterAngle/2, scatterAngle/2), transform.eulerAngles.z);
			
			Rigidbody instantiatedProjectile = Instantiate(projectilePrefab, transform.position, angle) as Rigidbody;
			// Shortens the projectile's life so it ends near the pointer. The pointer ray is
			// intersected with the horizontal plane at the weapon's height, and the flat distance
			// is divided by the full range (timeToLive times muzzleVelocity). The result is
			// jittered by ±20% and capped at 1: with a range of 100 and a target 50 away, the
			// factor is 0.4 to 0.6.
			if(flak){
				Projectile p = instantiatedProjectile.transform.GetComponent<Projectile>();
				float projectileRange = p.timeToLive * muzzleVelocity;
				
				Ray ray = ship.input.pointerRay;
				float intersection = (transform.position.y - ray.origin.y) / ray.direction.y;
				Vector3 intersectionPoint = ray.origin + (intersection * ray.direction);
				intersectionPoint.y = transform.position.y;
				
				float timeToDistance = Vector3.Distance(transform.position, intersectionPoint) / projectileRange;
				timeToDistance *= Random.Range(0.8f, 1.2f);
				timeToDistance = timeToDistance > 1 ? 1 : timeToDistance;
				
				p.timeToLive *= timeToDistance;
			}
			
			// Ignores collisions with every collider on the firing ship so projectiles do not hit
			// their own hull.
			Collider[] colliders = transform.root.GetComponentsInChildren<Collider>();
			foreach(Collider c in colliders){
				Physics.IgnoreCollision(instantiatedProjectile.collider, c);
			}
			
			// Adds the ship's velocity at the muzzle point so projectiles inherit the motion of a
			// moving or turning ship.
			instantiatedProjectile.velocity = muzzleVelocity 
				* instantiatedProjectile.transform.forward
				+ transform.root.rigidbody.GetPointVelocity(transform.position);
			
			instantiatedProjectile.transform.GetComponent<Projectile>().owner = ship.pilotingPlayer;
			
			if(audio)
				audio.Play();
		}
		
		projectileTimer = 0;
		shotsFired++;
		// Ends the volley: resets the counters and restarts the reload.
		if(shotsFired == numOfShots){
			if(lockedWhileFiring && turret != null){
				turret.locked = false;
			}
			firing = false;
			shotTimer = 0;
			shotsFired = 0;
		}
	}
}
