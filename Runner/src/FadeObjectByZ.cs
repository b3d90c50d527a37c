/*
 * Fades the alpha of every sprite in targets according to this object's z position. Sprites are
 * fully opaque at or above belowZ and fade linearly to transparent over the next overDistance
 * units below it. TempSettings and Revert blend the two thresholds to new values over about half a
 * second in a coroutine. OnDisable snaps the thresholds back to the base values captured on the
 * first enable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeObjectByZ : MonoBehaviour
{
	public float belowZ = 1;
	public float overDistance = 1;

	float baseBelowZ = 1;
	float baseOverDistance = 1;
	bool init;
	public List<tk2dSprite>targets = new List<tk2dSprite>();

	void Update()
	{
		float alpha = 1;
		if(transform.position.z < belowZ)
			alpha = 1f - Mathf.InverseLerp(belowZ, belowZ-overDistance, transform.position.z );

		foreach(tk2dSprite ts in targets)
		{
			Color c = ts.color;
			c.a = alpha;
			ts.color = c;
				
		}

	}

	void OnEnable()
	{
		if(init)
			return;
		init = true;

		baseBelowZ = belowZ;
		baseOverDistance = overDistance;
	}

	public void TempSettings(float _belowZ, float _overDistance)
	{
		// Once the first enable has captured the inspector values they stay the base, so a call
		// while another temporary setting is active or blending does not make it the base.
		if(!init)
		{
			baseBelowZ = belowZ;
			baseOverDistance = overDistance;
		}
		StartCoroutine(TempSettingsSet(_belowZ, _overDistance));
	}

	IEnumerator TempSettingsSet(float _belowZ, float _overDistance)
	{
		float ibz = belowZ;
		float iod = overDistance;
		float t = 0;
		while(t < 1)
		{
			// Scaling by 2 makes the blend reach t = 1 after roughly 0.5 seconds of frames.
			t += Time.deltaTime * 2;
			belowZ = Mathf.Lerp(ibz, _belowZ, t);
			overDistance = Mathf.Lerp(iod, _overDistance, t);
			yield return null;
		}

		belowZ = _belowZ ;
		overDistance = _overDistance;
	}


	void OnDisable()
	{
		belowZ = baseBelowZ;
		overDistance = baseOverDistance;
	}

	public void Revert()
	{
		// A coroutine cannot be started on an inactive GameObject, so an inactive object takes the
		// base values at once.
		if(!gameObject.activeInHierarchy)
		{
			belowZ = baseBelowZ;
			overDistance = baseOverDistance;
		}
		else
		{
			StartCoroutine(TempSettingsSet(baseBelowZ, baseOverDistance));
		}
	}

}
