/*
 * Stops this object's particle system, children included, effectDuration seconds after each
 * enable, and disables any CFX3_Demo_Translate on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX3_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;

	private float m_timer;

	void OnEnable()
	{
		m_timer = this.effectDuration;
	}
	
	void Update ()
	{
		// A duration of zero or less never triggers the stop.
		if (m_timer > 0.0f)
		{
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				this.particleSystem.Stop(true);
				var translate = this.gameObject.GetComponent<CFX3_Demo_Translate>();
				if (translate != null)
				{
					translate.enabled = false;
				}
			}
		}
	}

}
