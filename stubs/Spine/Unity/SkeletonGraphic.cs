// Stand-in for spine-unity's SkeletonGraphic: a UI graphic with a Skeleton and an AnimationState,
// made from its skeletonDataAsset (a blank one where none is set) on first use, playing
// startingAnimation where one is named. The engine advances it each frame through Update(), by
// Time.deltaTime * timeScale, or by the unscaled frame time where ignoreGlobalTimeScale is set (so
// it runs while the game is paused). Nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonGraphic : MaskableGraphic {
		public SkeletonDataAsset skeletonDataAsset;
		public string startingAnimation = string.Empty;
		public bool startingLoop;
		public float timeScale = 1;
		public bool ignoreGlobalTimeScale;
		[NonSerialized] Skeleton skeleton;
		[NonSerialized] AnimationState state;

		public Skeleton Skeleton {
			get {
				Initialize(false);
				return skeleton;
			}
		}

		public AnimationState AnimationState {
			get {
				Initialize(false);
				return state;
			}
		}

		/// <summary>Makes the skeleton and the state; does nothing when already done unless overwrite.</summary>
		public void Initialize (bool overwrite) {
			if (state != null && !overwrite) return;
			if (skeletonDataAsset == null) skeletonDataAsset = new SkeletonDataAsset { name = "blank" };
			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			skeleton = new Skeleton(data);
			state = new AnimationState(new AnimationStateData(data));
			if (!string.IsNullOrEmpty(startingAnimation)) {
				Animation animation = data.FindAnimation(startingAnimation);
				if (animation != null) state.SetAnimation(0, animation, startingLoop);
			}
		}

		/// <summary>The engine's per-frame message.</summary>
		public void Update () {
			Update(ignoreGlobalTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
		}

		public void Update (float deltaTime) {
			Initialize(false);
			state.Update(deltaTime * timeScale);
		}
	}
}
