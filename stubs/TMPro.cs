// Stand-in for TextMesh Pro: TextMeshProUGUI holds its text and looks; nothing is drawn.
using UnityEngine;

namespace TMPro
{
	public class TextMeshProUGUI : Behaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public float fontSize { get; set; } = 36f;
	}
}
