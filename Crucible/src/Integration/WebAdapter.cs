/*
 * Runs JavaScript in the hosting web page. Script text from a string, stream, file or embedded
 * assembly resource is read to the end and handed to Application.ExternalEval. In a web player,
 * the static constructor first loads two embedded scripts and then creates a hidden object
 * carrying the CrucibleAPI receiver.
 */
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Crucible.Integration {
	public class WebAdapter {
		/// <summary>
		/// Runs once, before any member is first used, so the scripts load ahead of any RunScript
		/// call; outside a web player it does nothing.
		/// </summary>
		static WebAdapter() {
			if (Application.isWebPlayer) {
				RunScriptFromResource("CrucibleRuntime.Resources.Web.jquery-1.6.4.min.js");
				RunScriptFromResource("CrucibleRuntime.Resources.Web.Crucible-API.js");

				var apiInstance = new GameObject("Crucible-WebAdapter-API");
				apiInstance.AddComponent<CrucibleAPI>();
				apiInstance.hideFlags = HideFlags.HideInInspector | HideFlags.HideInHierarchy;
			}
		}
		
		public static void RunScript(string script) {
			Application.ExternalEval(script);
		}

		public static void RunScriptFromStream(Stream r) {
			var scriptBody = new StreamReader(r).ReadToEnd();
			RunScript(scriptBody);
		}

		public static void RunScriptFromFile(string filename) {
			using (var s = new FileStream(filename, FileMode.Open))
				RunScriptFromStream(s);
		}

		public static void RunScriptFromResource(string resourceName) {
			RunScriptFromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName));
		}

		/// <summary>
		/// Attempts to cause the current window to be closed.
		/// </summary>
		public static void CloseWindow() {
			RunScript("window.top.close()");
		}
	}
}
