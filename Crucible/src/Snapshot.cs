using UnityEngine;

namespace Crucible {
	/// <summary>
	/// Simple class for saving and restoring local position transforms.
	/// </summary>
	public class Snapshot : MonoBehaviour {
		/// <summary>
		/// The local position.
		/// </summary>
		public Vector3 LocalPosition;

		/// <summary>
		/// The local rotation.
		/// </summary>
		public Quaternion LocalRotation;

		/// <summary>
		/// The scale of the local object.
		/// </summary>
		public Vector3 LocalScale;

		/// <summary>
		/// Apply the saved position, rotation and scale to this object's local transform.
		/// </summary>
		public void Apply() {
			transform.localPosition = LocalPosition;
			transform.localRotation = LocalRotation;
			transform.localScale = LocalScale;
		}

		/// <summary>
		/// Save the scene state of this object.
		/// </summary>
		public void Save() {
			LocalPosition = transform.localPosition;
			LocalRotation = transform.localRotation;
			LocalScale = transform.localScale;
		}

		/// <summary>
		/// Stores world position and rotation in the same fields Apply writes back as local values,
		/// so a later Apply is only correct if the parent has an identity transform. Scale stays
		/// local because the transform has no settable world scale.
		/// </summary>
		public void SaveGlobal()
		{
			LocalPosition = transform.position;
			LocalRotation = transform.rotation;
			LocalScale = transform.localScale;
		}

		/// <summary>
		/// Set the saved local saved state from another object.
		/// </summary>
		/// <param name="t">The object from which to copy saved state.</param>
		public void SaveFrom(Transform t) {
			LocalPosition = t.localPosition;
			LocalRotation = t.localRotation;
			LocalScale = t.localScale;
		}

		/// <summary>
		/// Saves the state of another object relative to this object.
		/// </summary>
		/// <param name="t">The transform whose state is saved.</param>
		public void SaveRelativeFrom(Transform t)
		{
			// The other object's world position and rotation, both expressed in this object's frame.
			LocalPosition = Quaternion.Inverse(transform.rotation) * (t.position - transform.position);
			LocalRotation = Quaternion.Inverse(transform.rotation) * t.rotation;
			LocalScale = t.localScale;
		}

		/// <summary>
		/// Set the target object to the saved local state.
		/// </summary>
		/// <param name="t">The target object.</param>
		public void ApplyTo(Transform t) {
			// Writes back exactly what SaveFrom read, so SaveFrom(a) followed by ApplyTo(b) copies
			// a's local pose onto b.
			t.localPosition = LocalPosition;
			t.localRotation = LocalRotation;
			t.localScale = LocalScale;
		}
	}
}
