using UnityEngine;

public class ImpactForceCalculator
{
	// squared relative speed times mass, the scale of the sound and effect thresholds (the stick hit is graded by squared speed too)
	public static float calc(Rigidbody body, Rigidbody other)
	{
		Vector3 relative = other == null ? body.velocity : body.velocity - other.velocity;
		return relative.sqrMagnitude * body.mass;
	}
}
