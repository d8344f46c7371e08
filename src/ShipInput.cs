/*
 * Captures the local player's movement axes, turn axis, mouse buttons and pointer ray, and shares
 * them with other peers through network view serialization. Only the owning peer reads devices;
 * other peers keep the values the stream last delivered. Axes are stored as shorts scaled by
 * short.MaxValue, and the getters turn them back into floats from -1 to 1.
 */
using UnityEngine;

public class ShipInput : MonoBehaviour
{
	public static bool shipControlsDisabled = false;
	public enum Button
	{
		Fire = 0,
		Secondary,
	}
	
	private short		m_horizontalMove = 0;
	private short		m_verticalMove = 0;
	private short		m_turn = 0;
	private Ray			m_pointerRay = new Ray(new Vector3(0,0,0),new Vector3(0,0,0));
	/// <summary>
	/// One flag per Button value, indexed by its integer value.
	/// </summary>
	private bool[]		m_button = new bool[System.Enum.GetNames(typeof(Button)).Length];
	
	public Ray pointerRay
	{
		get
		{
			// On the owner, the ray is recomputed on every read so it follows the mouse;
			// elsewhere, the last received ray is returned.
			if (networkView.isMine && !shipControlsDisabled)
			{
			
				m_pointerRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
				
			}
			
			return m_pointerRay;
		}
	}
	
	public float horizontalMove
	{
		get
		{
			return m_horizontalMove
				/ (float)short.MaxValue;
		}
	}
	
	public float verticalMove
	{
		get
		{
			return m_verticalMove
				/ (float)short.MaxValue;
		}
	}
	
	public float turn
	{
		get
		{
			return m_turn
				/ (float)short.MaxValue;
		}
	}
	
	public bool GetButton(Button buttonType)
	{
		return m_button[(int)buttonType];
	}
	
	void Start()
	{
	}
	
	void Update()
	{
		if (networkView.isMine && !shipControlsDisabled)
		{
			m_pointerRay = Camera.main.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

			
			// Clamping before scaling keeps the product in short range: 0.5 rounds to 16384 and
			// reads back as about 0.50002.
			m_horizontalMove = (short)Mathf.RoundToInt(Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f)
				* short.MaxValue);
			m_verticalMove = (short)Mathf.RoundToInt(Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 1f)
				* short.MaxValue);
			m_turn = (short)Mathf.RoundToInt(Mathf.Clamp(Input.GetAxis("Turn"), -1f, 1f)
				* short.MaxValue);
			// Buttons count only while the cursor is inside the main camera's viewport.
			m_button[0] = Camera.main.pixelRect.Contains(Input.mousePosition) && Input.GetMouseButton((int)Button.Fire);
			m_button[1] = Camera.main.pixelRect.Contains(Input.mousePosition) && Input.GetMouseButton((int)Button.Secondary);
		}
		else if (shipControlsDisabled)
		{
			m_horizontalMove = 0;
			m_verticalMove = 0;
			m_turn = 0;
			m_button[0] = false;
			m_button[1] = false;
		}
	}

	/// <summary>
	/// The same code writes or reads depending on the stream's direction, so the field order (ray
	/// origin, ray direction, three axes, then each button) must match on both ends.
	/// </summary>
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if (stream.isWriting)
		{
			Vector3 origin = m_pointerRay.origin;
			stream.Serialize(ref origin);
			origin = m_pointerRay.direction;
			stream.Serialize(ref origin);
		}
		else
		{
			Vector3 origin = new Vector3(0,0,0);
			stream.Serialize(ref origin);
			m_pointerRay.origin = origin;
			stream.Serialize(ref origin);
			m_pointerRay.direction = origin;
		}
		
		stream.Serialize(ref m_horizontalMove);
		stream.Serialize(ref m_verticalMove);
		stream.Serialize(ref m_turn);
		
		for(int i = 0; i < m_button.Length; i++){
			stream.Serialize(ref m_button[i]);
		}
	}
}
