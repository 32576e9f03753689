using UnityEngine;

/// <summary>
/// Drives the car body from the inputs CarAI sets: g_fAccel (-1..1) speeds the car up along its
/// forward toward that share of the top speed, or slows it, and g_fSteer (-1..1) turns it. The
/// throttle is a pedal held for the frame it is set: when nothing sets it, the car coasts to a stop.
/// </summary>
public class JControlledCar : MonoBehaviour
{
	public float g_fSteer = 0;
	public float g_fAccel = 0;

	float g_fSpeed = 0;
	const float g_fTopSpeed = 12f;
	const float g_fAccRate = 6f;
	const float g_fTurnRate = 120f;

	void Update ()
	{
		if (rigidbody.isKinematic)
		{
			g_fSpeed = 0;
			return;
		}

		// A hit or the brake (negative throttle) slows the car three times as fast as it speeds up.
		float fTarget = Mathf.Clamp(g_fAccel, 0, 1) * g_fTopSpeed;
		float fRate = (g_fAccel < 0 ? g_fAccRate * 3 : g_fAccRate) * Time.deltaTime;
		if (g_fSpeed < fTarget)	g_fSpeed = Mathf.Min(g_fSpeed + fRate, fTarget);
		else					g_fSpeed = Mathf.Max(g_fSpeed - fRate, fTarget);

		transform.Rotate(new Vector3(0, Mathf.Clamp(g_fSteer, -1, 1) * g_fTurnRate * Time.deltaTime, 0));
		rigidbody.velocity = transform.forward * g_fSpeed;
		g_fAccel = 0;
	}
}
