using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace TALNETRO
{
	public enum CustomUITypes
	{
		IMAGE,
		TEXT
	}

	/// <summary>
	/// The mini-game's custom UI colours by element id, read once from Resources/CustomUIColours in
	/// ColourUI's format.
	/// </summary>
	public class CustomUIDataManager : Singleton<CustomUIDataManager>
	{
		private Dictionary<string, Color> _colours;

		/// <summary>
		/// The colour kept for the id, or the fallback when the id has none.
		/// </summary>
		public Color GetColourForElementID(string elementID, Color fallback)
		{
			if (_colours == null)
			{
				_colours = new Dictionary<string, Color>();
				TextAsset json = Resources.Load<TextAsset>("CustomUIColours");
				if (json != null)
				{
					foreach (UIColourData data in JsonConvert.DeserializeObject<UIColourData[]>(json.text))
					{
						_colours[data.name] = data.Colour;
					}
				}
			}

			Color colour;
			if (elementID != null && _colours.TryGetValue(elementID, out colour))
			{
				return colour;
			}
			return fallback;
		}
	}
}
