using System;
using UnityEngine;

namespace Crucible.Integration {
	/// <summary>
	/// An object which exposes some messages that can be invoked from client-side
	/// scripts.  This should be instantiated once when running in a web environment.
	/// This exists because javascript reflection is much, much harder and messier.
	/// </summary>
	public class CrucibleAPI : MonoBehaviour {
		/// <summary>
		/// The typename must be resolvable by Type.GetType. An unknown type or no live instance
		/// returns silently, and no receiver for the message is not an error.
		/// </summary>
		public void SendTypeMessage(string typename, string message) {
			Type t = Type.GetType(typename);
			if (t == null) {
				return;
			}
			
			UnityEngine.Object found = FindObjectOfType(t);
			// Components are resolved to their GameObject because SendMessage is sent to the
			// object itself.
			GameObject target = found is Component ? ((Component)found).gameObject : found as GameObject;
			if (target == null) {
				return;
			}
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
