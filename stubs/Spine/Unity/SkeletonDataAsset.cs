// Stand-in for spine-unity's SkeletonDataAsset: the asset that gives a skeleton's SkeletonData.
// The skeleton files are missing art, so a blank SkeletonDataAsset (the engine stand-in's
// placeholder, or new SkeletonDataAsset()) gives a blank SkeletonData: every animation name asked
// is answered with one placeholder animation, BlankAnimationDuration seconds long, with no events
// unless the scene table gives it the length and events the art holds (SkeletonData.Hold);
// every slot name asked gets a slot (see SkeletonData). One made from a SkeletonData gives that.
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : ScriptableObject {
		/// <summary>Seconds that the placeholder animation of a blank asset lasts, whatever its name.</summary>
		public const float BlankAnimationDuration = 1f;

		SkeletonData skeletonData;

		public SkeletonDataAsset () {
		}

		public SkeletonDataAsset (SkeletonData skeletonData) {
			this.skeletonData = skeletonData;
		}

		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData == null) skeletonData = new SkeletonData(BlankAnimationDuration);
			return skeletonData;
		}

		/// <summary>
		/// Would drop the loaded data so that it is read again from the skeleton file; there is no
		/// file here and reading it again would give the same, so the data is kept.
		/// </summary>
		public void Reset () {
		}
	}
}
