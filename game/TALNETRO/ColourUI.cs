/*
 * Recolours children of this object once, in Awake, from a JSON array in Resources/UIColours named
 * after the GameObject. Each entry gives a child path that transform.Find looks up, a type of
 * IMAGE or TEXT, and an RGBA colour. Entries of any other type are ignored.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO {
	[System.Serializable]
	public struct UIColourData {
		public string name;
		public string type;
		public int[] colour;
		/// <summary>
		/// Channels run 0–255 and are divided by 255, so [255, 128, 0, 255] gives about (1, 0.5, 0,
		/// 1). Any array whose length is not 4 yields white.
		/// </summary>
		public Color32 Colour {
			get {
				if( colour.Length == 4 ) {
					return new Color(colour[0] / 255.0f, colour[1] / 255.0f, colour[2] / 255.0f, colour[3] / 255.0f);
				}
				return Color.white;
			}
		}
	}
	
	public class ColourUI : MonoBehaviour {

		private TextAsset json;

		private void Awake() {
			json = Resources.Load<TextAsset>("UIColours/" + name);
			if (json != null) {
				UIColourData[] datas = JsonConvert.DeserializeObject<UIColourData[]>(json.text);
				foreach (var data in datas) {
					ColourObject(data);
				}
			} else Debug.LogFormat("ColourUI::Awake - No JSON to colour {0} was found.", name);
		}

		private void ColourObject(UIColourData data) {
			// Find accepts either a child name or a slash-separated path relative to this
			// transform.
			var trans = transform.Find(data.name);
			if (trans != null) {
				if (data.type == "IMAGE") {
					var image = trans.GetComponent<Image>();
					if (image != null) {
						image.color = data.Colour;
					} else Debug.LogFormat("ColourUI::ColourObject - {0} does not have a image component", data.name);
				} else if (data.type == "TEXT") {
					var text = trans.GetComponent<Text>();
					if (text != null) {
						text.color = data.Colour;
					} else Debug.LogFormat("ColourUI::ColourObject - {0} does not have a text component", data.name);
				}
			} else Debug.LogFormat("ColourUI::ColourObject - Could not find {0} as a child of {1}", data.name, gameObject.name);
		}
	}
}
