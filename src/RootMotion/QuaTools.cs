using UnityEngine;

namespace RootMotion {

	/// <summary>
	/// Functions for the Quaternion class.
	/// </summary>
	public static class QuaTools {

		/// <summary>
		/// Gets the rotation between fromDirection and toDirection around axis.
		/// </summary>
		public static Quaternion FromToAroundAxis(Vector3 fromDirection, Vector3 toDirection, Vector3 axis) {
			// ToAngleAxis returns a non-negative angle with its own axis. Only the sign is taken
			// from comparing that axis with axis, and the angle is the full from-to angle, not its
			// projection. For example, right to forward about up gives -90.
			Quaternion fromTo = Quaternion.FromToRotation(fromDirection, toDirection);
			float angle = 0;
			Vector3 tempAxis = Vector3.zero;
			fromTo.ToAngleAxis(out angle, out tempAxis);
			
			float dot = Vector3.Dot(tempAxis, axis);
			if (dot < 0) angle = -angle;
			
			return Quaternion.AngleAxis(angle, axis);
		}
		
		/// <summary>
		/// Gets rotation that will rotate local space of rotationSpace to identity.
		/// </summary>
		public static Quaternion RotationToLocalSpace(Quaternion space, Quaternion rotation) {
			// This equals Inverse(rotation) * space, and gives identity when rotation equals
			// space.
			return Quaternion.Inverse(Quaternion.Inverse(space) * rotation);
		}

		/// <summary>
		/// Returns to * (inversed from) or Quaternion.identity if from == to to avoid NaN.
		/// </summary>
		public static Quaternion FromToRotation(Quaternion from, Quaternion to) {
			// Unity's == is an approximate comparison, so nearly equal rotations also return
			// identity.
			if (to == from) return Quaternion.identity;
			return to * Quaternion.Inverse(from);
		}

		/// <summary>
		/// Returns the closest axis (right, left, up, down, forward or backward) to v.
		/// </summary>
		public static Vector3 GetAxis(Vector3 v) {
			// Strict comparisons mean ties go to x, then y. A zero vector returns right. For
			// example, (0.6, -0.8, 0) returns down.
			Vector3 a = Vector3.right; // The saved axis
			bool negative = false; // Target sign

			// Get the closest of x, y or z axes
			float dot = Vector3.Dot(v, Vector3.right);
			float val = Mathf.Abs(dot);
			if (dot < 0) negative = true;
			
			float dot2 = Vector3.Dot(v, Vector3.up);
			float val2 = Mathf.Abs(dot2);
			if (val2 > val) {
				val = val2;
				a = Vector3.up;
				negative = dot2 < 0f;
			}
			
			float dot3 = Vector3.Dot(v, Vector3.forward);
			float val3 = Mathf.Abs(dot3);
			// val is not updated here because no later comparison reads it.
			if (val3 > val) {
				a = Vector3.forward;
				negative = dot3 < 0f;
			}

			// Negate x, y or z if negative
			if (negative) a = -a;

			return a;
		}
	}
}
