/*
 * Skeleton animation contract: it exposes the skeleton, a LateUpdate step, and local, world and
 * complete bone-update events.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity {
	public delegate void UpdateBonesDelegate (ISkeletonAnimation skeletonRenderer);

	public interface ISkeletonAnimation {
		event UpdateBonesDelegate UpdateLocal;
		event UpdateBonesDelegate UpdateWorld;
		event UpdateBonesDelegate UpdateComplete;
		void LateUpdate ();
		Skeleton Skeleton { get; }
	}
}
