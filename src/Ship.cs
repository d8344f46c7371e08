/*
 * Moves a networked ship on a fixed horizontal plane from a ShipInput and carries damage and pilot
 * changes between peers. FixedUpdate pins the height to FlightLevel, turns the input axes into
 * directional thrust, caps the speed and keeps only yaw. Health and subsystem damage arrive
 * through an RPC that names a part and a subsystem ID. The server sends pilot changes as a
 * buffered SetPlayer RPC, which links or unlinks the Player on every peer.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody), typeof(DamageTaker), typeof(WeaponSystem), typeof(EngineSystem), typeof(GyroSystem), typeof(NetworkView), typeof(SensorSystem), typeof(NetworkTransform))]
public class Ship : MonoBehaviour {	
	public GameObject explosion;
	public int price;
	
	ShipInput m_input;
	Player m_pilotingPlayer;
	
	public DamageableSystem engineSystem;
	public DamageableSystem weaponSystem;
	public DamageableSystem gyroSystem;
	public DamageableSystem sensorSystem;
	
	GameObject gameType;
	
	public float forwardForce = 5000.0f;
	public float leftForce = 1000.0f;
	public float rightForce = 1000.0f;
	public float backwardForce = 1700.0f;
	public float maxSpeed = 50;
	public float forceMultiplier = 1;
	
	/// <summary>
	/// SetHealthOfDamageTakerIn receives these numeric values as damagedSubsystemID; None and
	/// unknown values leave every subsystem unchanged.
	/// </summary>
	public enum DamageableSystemID
	{
		None, EngineSystem, WeaponSystem, GyroSystem, SensorSystem
	}
	
	/// <summary>
	/// The ship is held at this height on every physics step; the base returns 0 and subclasses may
	/// override it.
	/// </summary>
	public virtual float FlightLevel
	{
		get { return 0; }
	}
	
	public ShipInput input
	{
		get
		{
			return m_input;
		}
		set
		{
			// Setting input also passes it to every turret under the ship, including null when the
			// pilot leaves.
			m_input = value;
			Turret[] turrets = GetComponentsInChildren<Turret>();
			
			foreach(Turret t in turrets){
				t.input = value;
			}
		}
	}
	
	public Player pilotingPlayer
	{
		get { return m_pilotingPlayer; }
		set
		{
			// The setter only acts on the server and does not set the field itself. The field
			// changes when the buffered RPC reaches each peer, the server included, so peers that
			// join later also get the current pilot.
			if (Network.isServer)
			{
				if (value)
					networkView.RPC("SetPlayer", RPCMode.AllBuffered, value.networkView.viewID);
				else
					networkView.RPC("SetPlayer", RPCMode.AllBuffered, NetworkViewID.unassigned);
			}
		}
	}
	
	// Use this for initialization
	protected void Start () {
		transform.position = new Vector3(transform.position.x, FlightLevel, transform.position.z);
		gameType = GameObject.Find("GameType");
		engineSystem = GetComponent<EngineSystem>();
		weaponSystem = GetComponent<WeaponSystem>();
		gyroSystem = GetComponent<GyroSystem>();
		sensorSystem = GetComponent<SensorSystem>();
	}
	
	protected void FixedUpdate () {
		transform.position = new Vector3(transform.position.x, FlightLevel, transform.position.z);
		if (input == null)
			return;
		
		
		Vector3 applicableForce = new Vector3(input.horizontalMove, 0, input.verticalMove);
		
		// Positive axis values use the right or forward force; zero or negative values use the
		// left or backward force. For example, a vertical input of -0.5 with backwardForce 1700
		// gives -850.
		if(applicableForce.x > 0)
			applicableForce.x *= rightForce;
		else
			applicableForce.x *= leftForce;
		
		if(applicableForce.z > 0)
			applicableForce.z *= forwardForce;
		else
			applicableForce.z *= backwardForce;
		
		rigidbody.AddRelativeForce(applicableForce * forceMultiplier * Time.deltaTime);
		
		// Rescales the velocity to maxSpeed and keeps its direction.
		if(rigidbody.velocity.magnitude > maxSpeed){
			rigidbody.velocity = rigidbody.velocity.normalized * maxSpeed;
		}
		// Removes pitch and roll so the ship stays level.
		transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,0);
	}
	
	[RPC]
	public void SetHealthOfDamageTakerIn(string childName, float health, int damagedSubsystemID, float damageGoingToSubsystem)
	{
		// The root's own name selects its own DamageTaker. Any other name is looked up as a child
		// path and ignored if it is not found.
		if(this.transform.name == childName){
			DamageTaker dt = GetComponent<DamageTaker>();
			dt.SetHealthFromMessage(health);
		}
		else{
			Transform child = transform.Find(childName);
			if(child){ 
				DamageTaker dt = child.GetComponent<DamageTaker>();
				dt.SetHealthFromMessage(health);
			}
		}
		
		switch((DamageableSystemID)damagedSubsystemID)
		{
			case DamageableSystemID.EngineSystem:
				engineSystem.systemHealth -= damageGoingToSubsystem;
				break;
			case DamageableSystemID.WeaponSystem:
				weaponSystem.systemHealth -= damageGoingToSubsystem;
				break;
			case DamageableSystemID.GyroSystem:
				gyroSystem.systemHealth -= damageGoingToSubsystem;
				break;
			case DamageableSystemID.SensorSystem:
				sensorSystem.systemHealth -= damageGoingToSubsystem;
				break;
		}
	}
	
	protected virtual void OnHealthReachedZero(UnityEngine.Object[] parameters)
	{
		// Acts only when the transform that reached zero health is this ship. Only the server
		// destroys the networked object, but every peer notifies the game type and passes
		// parameters[1] on.
		if(parameters[0] == this.transform){
			if(Network.isServer){
				Network.Destroy(this.gameObject);
			}
			gameType.SendMessage("OnShipWasDestroyed", new UnityEngine.Object[]{this, pilotingPlayer, parameters[1]});
		}
	}
	
	[RPC]
	void SetPlayer(NetworkViewID nwID)
	{
		// An unassigned ID finds no view and takes the else branch: input is cleared, the old
		// player is told it has no ship, and the reference is dropped.
		NetworkView nw = NetworkView.Find(nwID);
		if (nw)
		{
			m_pilotingPlayer = nw.gameObject.GetComponent<Player>();
			m_pilotingPlayer.SetShipByShip(this.gameObject);
		}
		else
		{
			input = null;
			m_pilotingPlayer.SetShipByShip(null);
			m_pilotingPlayer = null;
		}
	}
	
	protected virtual void OnDestroy()
	{
		// Spawns the explosion, releases the pilot and removes the buffered RPCs for this view so
		// that later joiners do not replay them for a ship that no longer exists.
		if(explosion != null)
			Instantiate(explosion, this.transform.position, this.transform.rotation);
		if(m_pilotingPlayer)
			m_pilotingPlayer.SetShipByShip(null);
		Network.RemoveRPCs(this.networkView.viewID);
	}
}
