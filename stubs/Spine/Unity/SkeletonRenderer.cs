// Stand-in for spine-unity's SkeletonRenderer: the component holding a Skeleton made from its
// skeletonDataAsset. Nothing is drawn. It initializes in Awake, or on first use where that comes
// earlier, so one made by AddComponent with no fields set works: with no skeletonDataAsset it
// takes a blank one. The skeleton is run-time state ([NonSerialized]): Instantiate's copy makes
// its own. As in spine-unity, a MeshRenderer sits beside it.
using System;
using UnityEngine;

namespace Spine.Unity {
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour {
		public SkeletonDataAsset skeletonDataAsset;
		[NonSerialized] public Skeleton skeleton;
		[NonSerialized] internal bool valid;

		public Skeleton Skeleton {
			get {
				Initialize(false);
				return skeleton;
			}
		}

		public virtual void Awake () {
			Initialize(false);
		}

		/// <summary>Makes the skeleton from the data asset; does nothing when already done unless overwrite.</summary>
		public virtual void Initialize (bool overwrite) {
			if (valid && !overwrite) return;
			if (skeletonDataAsset == null) skeletonDataAsset = new SkeletonDataAsset { name = "blank" };
			skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
			valid = true;
		}
	}
}
