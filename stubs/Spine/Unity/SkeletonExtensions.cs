// Stand-in for spine-unity's SkeletonExtensions: SetColor, which tints a skeleton or a slot with a
// Unity Color.
using UnityEngine;

namespace Spine.Unity {
	public static class SkeletonExtensions {
		public static void SetColor (this Skeleton skeleton, Color color) {
			skeleton.R = color.r;
			skeleton.G = color.g;
			skeleton.B = color.b;
			skeleton.A = color.a;
		}

		public static void SetColor (this Slot slot, Color color) {
			slot.r = color.r;
			slot.g = color.g;
			slot.b = color.b;
			slot.a = color.a;
		}
	}
}
