using UnityEngine;

/// <summary>
/// Flow controller.
/// </summary>
public sealed class FlowController : MonoBehaviour
{
	/// <summary>
	/// The speed that delta changes.
	/// </summary>
	public float speed = 0.1f;

	/// <summary>
	/// The length of a phase.
	/// </summary>
	public float phaseLength = 0.5f;

	/// <summary>
	/// The index of material that we want to change(maybe you have more than one material in some render component)
	/// </summary>
	public int materialIndex = 0;

	/// <summary>
	/// if it is used to the flowmap which is out ward to in ward.Generally,to be enabled
	/// </summary>
	public bool useSpecial = false;

	/// <summary>
	/// if useSpecial = true, then use this curve to control output alpha
	/// </summary>
	public AnimationCurve alphaCurve = AnimationCurve.Linear(0,1,1,1);

	/// <summary>
	/// Reset the speed to 0.1 and phaseLength to 0.5.
	/// </summary>
	void Reset()
	{
		speed = 0.1f;
		phaseLength = 0.5f;
	}

	Color color;
	float delta1;
	float delta2;
	Vector4 flowMapOffset;
	Material material;


	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// Accessing renderer.materials creates per-object material instances, so changes here do
		// not affect other users of the shared material.
		material = renderer.materials[materialIndex];
	}


	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() 
	{
		if (speed > 0)
		{
			delta1 += Time.deltaTime * speed;
			   
			if (delta1 > phaseLength || delta1 < -phaseLength)
				delta1 = 0;

			if (useSpecial)
			{
				// In special mode the phase wrap to zero ends the effect: the component disables
				// itself once after one pass of phaseLength.
				if (delta1 == 0)
				{
					this.enabled = false;
					return;
				}

				delta2 = delta1;
				color.a = alphaCurve.Evaluate(delta1);
			}
			else
			{
				// Second layer runs half a phase behind, e.g. phaseLength 0.5 and delta1 0.1 gives
				// delta2 0.35, so the two samples cross-fade.
				delta2 = delta1 + phaseLength * 0.5f;
				if (delta2 > phaseLength)
					delta2 -=  phaseLength;
			}
		}
		else
		{
			delta2 += Time.deltaTime * speed;
			   
			if (delta2 > phaseLength || delta2 < -phaseLength)
				delta2 = 0;
			
			if (useSpecial)
			{
				if (delta2 == 0)
				{
					this.enabled = false;
					return;
				}

				delta1 = delta2;
				float v = (delta2 < 0) ? (delta2 * -1) : delta2;
				color.a = alphaCurve.Evaluate(v);
			}
			else
			{
				delta1 = delta2 - phaseLength * 0.5f;
				if (delta1 < -phaseLength)
					delta1 +=  phaseLength;
			}
		}

		flowMapOffset.x = delta1;
		flowMapOffset.y = delta2;

		if (flowMapOffset.x < 0)
			flowMapOffset.z = -flowMapOffset.x;
		else
			flowMapOffset.z = flowMapOffset.x;

		// Blend weight is 1 at phase start and end and 0 at mid-phase, e.g. offset 0.125 with
		// phaseLength 0.5 gives 0.5.
		float timer = Mathf.Abs(phaseLength * 0.5f - flowMapOffset.z) / (phaseLength * 0.5f);
		timer = Mathf.Max(0.0f, timer);

		flowMapOffset.z = timer;

		material.SetVector("_FlowMapOffset", flowMapOffset);

		if (useSpecial)
		{
			material.SetColor("_FlowColor", color);
		}
	}
}
