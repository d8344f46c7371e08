/*
 * Holds a player's name and ship and outlives level loads. Setting playerName stores it and sends
 * a buffered SetName RPC to the other peers. On the server, the first SetName from a remote player
 * tells the GameType object about the new player, and the player's destruction is reported to it
 * too. SetShipByShip stores the ship, gives it this player's ShipInput and, for the local player,
 * points the main camera at it.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	private string m_playerName = string.Empty;
	private GameObject m_currentShip;
	private bool announced = false;
	
	public string playerName
	{
		get { return m_playerName; }
		set
		{
			m_playerName = value;
			networkView.RPC("SetName", RPCMode.OthersBuffered, value);
		}
	}
	
	public GameObject currentShip
	{
		get { return m_currentShip; }
		set
		{
			if (value)
				value.GetComponent<Ship>().pilotingPlayer = this;
		}
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	[RPC]
	void SetName(string name)
	{
		m_playerName = name;
		if (Network.isServer && !networkView.isMine && !announced)
		{
			announced = true;
			GameObject gameType = GameObject.Find("GameType");
			if (gameType)
				gameType.SendMessage("OnNewPlayer", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void SetShipByShip(GameObject ship)
	{
		m_currentShip = ship;
		if (ship)
			ship.GetComponent<Ship>().input = GetComponent<ShipInput>();
		if (networkView.isMine)
			Camera.main.GetComponent<MainCamera>().target = ship ? ship.transform : null;
	}
	
	void OnDestroy()
	{
		GameObject gameType = GameObject.Find("GameType");
		if (Network.isServer && gameType)
			gameType.SendMessage("OnPlayerDestroyed", this, SendMessageOptions.DontRequireReceiver);
	}
}
