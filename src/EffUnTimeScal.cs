/*
 * Advances the ParticleSystem on this object by unscaled frame time each Update, ignoring
 * Time.timeScale.
 */
using UnityEngine;

public class EffUnTimeScal : MonoBehaviour
{


    ParticleSystem emitter;

	void Start()
	{
		emitter = gameObject.GetComponent<ParticleSystem>();
	}

	public void Update()
	{
		if (emitter != null)
		{
			emitter.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}


}
