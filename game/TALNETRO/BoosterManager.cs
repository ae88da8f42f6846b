using UnityEngine;

namespace TALNETRO
{
	public enum BoosterType
	{
		NULL,
		SUPER,
		MEGA,
		EPIC
	}

	public class Booster
	{
		public BoosterType Type;

		/// <summary>
		/// How many times the tickets count while the booster is active, e.g. 3 for "3x".
		/// </summary>
		public int Influence;

		public Booster(BoosterType type, int influence)
		{
			Type = type;
			Influence = influence;
		}
	}

	/// <summary>
	/// Holds the player's active booster; there is none until ActivateBooster is called.
	/// </summary>
	public class BoosterManager : Singleton<BoosterManager>
	{
		public Booster ActiveBooster { get; private set; }

		public void ActivateBooster(BoosterType type, int influence)
		{
			ActiveBooster = new Booster(type, influence);
		}
	}
}
