/*
 * Plays the particle systems on this object and its children, then hides the object once none of
 * them is alive. Start either clears and hides them at once or plays them, depending on
 * playOnAwake.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class AutoActiveParticle : MonoBehaviour 
{
	public bool playOnAwake;

	private ParticleSystem[] _particles;

	void Awake()
	{
		// The true argument also collects systems on inactive children. The array includes this
		// object's own required system and is shared by every method below.
		_particles = GetComponentsInChildren<ParticleSystem>(true);
	}

	void Start()
	{
		if(!playOnAwake)
		{
			for (int i = 0; i < _particles.Length; i++)
			{
				_particles[i].Stop();
				_particles[i].Clear();
			}

			gameObject.SetActive(false);
		}
		else
		{
			ToggleParticle(true);
		}
	}

	public void CleanupParticle()
	{
		for (int i = 0; i < _particles.Length; i++)
		{
			_particles[i].Stop();
			_particles[i].Clear();
		}
		gameObject.SetActive(false);
	}

	public void ToggleParticle(bool isEnable)
	{
		if (isEnable)
		{
			// Activation must come first because the coroutine started below can only run on an
			// active object.
			gameObject.SetActive(true);
		}

		for (int i = 0; i < _particles.Length; i++)
		{
			if (isEnable)
			{
				// With timeScale 2 the speed becomes 1 / 2 = 0.5, so effects keep roughly
				// real-time speed. A timeScale below 1 leaves the speed unchanged.
				if (Time.timeScale > 1f)
				{
					//slow the particle system down to counter the faster time scale
					ParticleSystem.MainModule pSystem = _particles[i].main;
					pSystem.simulationSpeed = 1f / Time.timeScale;
				}
				else if (Time.timeScale == 1f)
				{
					//set particle system speed back to normal
					ParticleSystem.MainModule pSystem = _particles[i].main;
					pSystem.simulationSpeed = 1f;
				}
				_particles[i].Play();
			}
			else
			{
				_particles[i].Stop();
				_particles[i].Clear();
			}
		}

		if (isEnable)
		{
			StartCoroutine(WaitForParticle());
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	IEnumerator WaitForParticle()
	{
		// Waits until every system in the array has finished before all are cleared.
		while (System.Array.Exists(_particles, p => p.IsAlive()))
		{
			yield return new WaitForEndOfFrame();
		}

		for (int i = 0; i < _particles.Length; i++)
		{
			_particles[i].Stop();
			_particles[i].Clear();
		}
		gameObject.SetActive(false);
	}
}
