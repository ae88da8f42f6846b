/*
 * Tints this object's own Image or Text with the colour CustomUIDataManager returns for
 * _customUIKey, passing the current colour along with the key. Colouring runs in Awake, on every
 * enable, and whenever SetData assigns a new key and type. It only happens while
 * MiniGameProperties reports that custom UI colouring is on.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO {
	public class CustomUI : MonoBehaviour {
		private TextAsset json;
		[SerializeField] private string _customUIKey;
		[SerializeField] private CustomUITypes _uiType;

		private void Awake() {
			if (MiniGameProperties.Instance.ColourCustomUI()) {
				ColourObject();
			}
		}

		private void OnEnable() {
			if (MiniGameProperties.Instance.ColourCustomUI()) {
				ColourObject();
			}
		}

		private void OnDisable() {
		}

		/// <summary>
		/// When colouring is off, the arguments are discarded rather than stored, so the old key
		/// and type stay in place.
		/// </summary>
		public void SetData(string customUIKey, CustomUITypes uiType) {
			if (MiniGameProperties.Instance.ColourCustomUI()) {
				_customUIKey = customUIKey;
				_uiType = uiType;
				ColourObject();
			}
		}

		private void ColourObject() {
			var transChosen = gameObject.transform;
			if (transChosen != null) {
				// A _uiType other than IMAGE or TEXT applies no colour and logs nothing.
				if (_uiType == CustomUITypes.IMAGE) {
					var image = transChosen.GetComponent<Image>();
					if (image != null) {
						image.color = CustomUIDataManager.Instance.GetColourForElementID(_customUIKey, image.color);
					} else Debug.LogFormat("ColourUI::ColourObject - {0} does not have a image component", _customUIKey);
				} else if(_uiType == CustomUITypes.TEXT) {
					var text = transChosen.GetComponent<Text>();
					if (text != null) {
						text.color = CustomUIDataManager.Instance.GetColourForElementID(_customUIKey, text.color);
					} else Debug.LogFormat("ColourUI::ColourObject - {0} does not have a text component", _customUIKey);
				}
			}
		}
	}
}
