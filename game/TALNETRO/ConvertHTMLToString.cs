/*
 * Pulls a header and a plain-text body out of an HTML string. It keeps the text between the body
 * tags, takes the h1 text as the header, strips the listed formatting tags from the rest, and
 * numbers each li item. The results are read through the header and body properties.
 */
using UnityEngine;

namespace TALNETRO
{
	public class ConvertHTMLToString 
	{
		private const string BODY_TAG_START = "<body>";
		private const string BODY_TAG_END = "</body>";

		private const string HEADER_TAG_START = "<h1>";
		private const string HEADER_TAG_END = "</h1>";

		private const string NEWLINE_TAG_START = "<br>";

		private const string BOLD_TAG_START = "<b>";
		private const string BOLD_TAG_END = "</b>";

		private const string UNDERLINE_TAG_START = "<u>";
		private const string UNDERLINE_TAG_END = "</u>";

		private const string INDENT_TAG_START = "<ol>";
		private const string INDENT_TAG_END = "</ol>";

		private const string NUM_TAG_START = "<li>";
		private const string NUM_TAG_END = "</li>";        

		private string _data;
		private string _header = string.Empty;
		private string _body = string.Empty;

		public ConvertHTMLToString (string htmlText)
		{
			int startIndex = htmlText.IndexOf (BODY_TAG_START);
			int endIndex = htmlText.IndexOf (BODY_TAG_END);

			// The start tag is removed after cutting, and everything from the end tag on is
			// dropped. If either tag is missing, IndexOf returns -1 and Substring throws.
			_data = htmlText.Substring (startIndex, endIndex - startIndex).Replace (BODY_TAG_START, string.Empty);

			int startHeader = _data.IndexOf (HEADER_TAG_START);
			int endHeader = _data.IndexOf (HEADER_TAG_END);

			// The header runs from h1 up to its closing tag, with a fixed title prefix removed.
			_header = _data.Substring (startHeader, endHeader - startHeader).Replace (HEADER_TAG_START, string.Empty).Replace ("BIG TIME - ", string.Empty);

			// Everything from the closing h1 tag onward becomes the body, with that tag removed.
			string bodyText = _data.Substring (endHeader, _data.Length - endHeader).Replace (HEADER_TAG_END, string.Empty);
			// Tags are replaced with nothing rather than newlines, so the text on either side
			// meets without added spacing.
			bodyText = bodyText.Replace (NEWLINE_TAG_START, string.Empty).Trim ();
			bodyText = bodyText.Replace (INDENT_TAG_START, string.Empty).Trim ();
			bodyText = bodyText.Replace (INDENT_TAG_END, string.Empty).Trim ();
			bodyText = bodyText.Replace (NUM_TAG_END, string.Empty).Trim ();
			bodyText = bodyText.Replace (BOLD_TAG_START, string.Empty).Trim ();
			bodyText = bodyText.Replace (BOLD_TAG_END, string.Empty).Trim ();
			bodyText = bodyText.Replace (UNDERLINE_TAG_START, string.Empty).Trim ();
			bodyText = bodyText.Replace (UNDERLINE_TAG_END, string.Empty).Trim ();

			// A body opening with li has empty lead text, so its first item is still numbered 1.
			string[] order = bodyText.Split (new string[]{ NUM_TAG_START }, System.StringSplitOptions.None);
			Debug.Log ("order.Length = " + order.Length);
			for (int i = 0; i < order.Length; i++) {
				if (i == 0) {
					_body = order [i].Trim ();             
				}
				else {
					// Items are separated by a blank line and numbered by their split position:
					// "Intro<li>A<li>B" gives "Intro", "1. A", "2. B".
					_body += System.Environment.NewLine + System.Environment.NewLine + i.ToString () + ". " + order [i].Trim ();
				}
			}
			// Drops the leading newlines that remain when the lead text is empty.
			_body = _body.TrimStart ();
		}

		public string header { get { return _header; } }
		public string body { get { return _body; } }
	}
}
