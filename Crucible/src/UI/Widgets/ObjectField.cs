using System.Reflection;
using UnityEngine;
using System.Runtime.CompilerServices;
using System;

namespace Crucible.UI.Widgets {
	/// <summary>
	/// A widget for editing assets and objects.  This draws the editor's object field
	/// and is only available when running inside the editor.
	/// </summary>
	public class ObjectField : Widget {
		/// <summary>
		/// Receives the newly chosen object, which may be null.
		/// </summary>
		public delegate void ChangeHandler(UnityEngine.Object o);

		[SerializeField] UnityEngine.Object target;
		[SerializeField] Type type;
		
		public Type AllowedType {
			get {
				return type;
			} set {
				type = value;
			}
		}
		
		public event ChangeHandler Changed;
		
		public UnityEngine.Object Object {
			get {
				return target;
			} set {
				target = value;
				
				if (Changed != null) {
					Changed(target);
				}
			}
		}

		public ObjectField() {
			// Raises Changed with null, but no handler can be attached yet inside the constructor.
			Object = null;
			type = typeof(UnityEngine.Object);
		}
		
		public override void DrawGUI() {
			if (Application.isEditor) {
				// Reached by reflection because editor assemblies are not referenced by the
				// runtime library.
				var editor = Type.GetType("UnityEditor.EditorGUI,UnityEditor");
				var method = editor.GetMethod("ObjectField", new Type[] { typeof(Rect), typeof(UnityEngine.Object), typeof(Type), typeof(Boolean) });
				if (method != null) {
					var o = (UnityEngine.Object)method.Invoke(null, new object[] { DrawRect, Object, AllowedType, false });
					
					// Assigning only on a real change prevents Changed from being raised on every
					// GUI pass.
					if (o != Object) {
						Object = o;
					}
				}
			} else {
				// Editor code is not part of a build.
				throw new Exception("Son you can't use ObjectField at runtime.  Get on my level.");
			}
		}
	}
}
