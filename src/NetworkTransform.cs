/*
 * Syncs a body's position, rotation, velocity and angular velocity through its network view. The
 * values are copied into locals first because the same four ref Serialize calls write them when
 * sending and overwrite them when receiving. Only on receipt are they applied back, and both ends
 * must keep the same order.
 */
using UnityEngine;

public class NetworkTransform : MonoBehaviour
{
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		Vector3 position = transform.position;
		Quaternion rotation = transform.rotation;
		Vector3 velocity = rigidbody.velocity;
		Vector3 angularVelocity = rigidbody.angularVelocity;
		stream.Serialize(ref position);
		stream.Serialize(ref rotation);
		stream.Serialize(ref velocity);
		stream.Serialize(ref angularVelocity);
		if (!stream.isWriting)
		{
			transform.position = position;
			transform.rotation = rotation;
			rigidbody.velocity = velocity;
			rigidbody.angularVelocity = angularVelocity;
		}
	}
}
