using UnityEngine;
using System.Collections;

//Fix for Shuriken bug: thread error when enabling a ParticleSystem on the first frame when the Unity scene is launched.
public class CFX_ShurikenThreadFix : MonoBehaviour
{
	ParticleSystem[] systems;

	void OnEnable()
	{
		// Only children present at enable time are collected; systems added later are not held
		// back.
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = false;
		}
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame()
	{
		// Emission stays off for exactly one frame, then every collected system is restarted with
		// its children.
		yield return null;
		foreach (ParticleSystem ps in systems)
		{
			ps.enableEmission = true;
			ps.Play(true);
		}
	}
}
