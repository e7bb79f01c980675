using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

namespace Crucible.Localization
{
	/// <summary>
	/// Replaces each ${key} in a text with its entry in the game's string table, the text asset
	/// "Strings": an XML document whose element paths below the root are the keys, such as
	/// Not_Enough_Energy/Popup_Title.
	/// </summary>
	public static class Localizer
	{
		private static readonly Regex keyPattern = new Regex(@"\$\{([^}]*)\}");
		private static Dictionary<string, string> table;

		public static string Translate(string text)
		{
			if (text == null || !text.Contains("${"))
				return text;

			if (table == null)
				table = LoadTable();

			// Unknown keys stay as written.
			return keyPattern.Replace(text, m => {
				string value;
				return table.TryGetValue(m.Groups[1].Value, out value) ? value : m.Value;
			});
		}

		private static Dictionary<string, string> LoadTable()
		{
			var result = new Dictionary<string, string>();
			var asset = Resources.Load("Strings", typeof(TextAsset)) as TextAsset;
			if (asset == null)
				return result;

			var doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(asset.text);
			AddEntries(doc.DocumentElement, "", result);
			return result;
		}

		private static void AddEntries(XmlElement element, string path, Dictionary<string, string> result)
		{
			bool hasChildElements = false;
			foreach (XmlNode child in element.ChildNodes)
			{
				var childElement = child as XmlElement;
				if (childElement == null)
					continue;
				hasChildElements = true;
				AddEntries(childElement, path.Length == 0 ? childElement.Name : path + "/" + childElement.Name, result);
			}
			if (!hasChildElements && path.Length > 0)
				result[path] = element.InnerText;
		}
	}
}
