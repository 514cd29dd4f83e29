// Stand-in for spine-unity's SkeletonAnimation: a SkeletonRenderer with an AnimationState (state)
// that the engine advances each frame through Update(), by Time.deltaTime * timeScale. Setting
// AnimationName plays that animation on track 0 with the current loop value (null or empty clears
// track 0); the animation named in the scene (_animationName) plays when it initializes. The state
// is run-time state ([NonSerialized]): Instantiate's copy makes its own.
using System;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonAnimation : SkeletonRenderer {
		[NonSerialized] public AnimationState state;
		public bool loop;
		public float timeScale = 1;
		[SerializeField] protected string _animationName = string.Empty;

		/// <summary>The name of the animation on track 0, or null where it plays none.</summary>
		public string AnimationName {
			get {
				Initialize(false);
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
			set {
				Initialize(false);
				_animationName = value;
				if (string.IsNullOrEmpty(value))
					state.ClearTrack(0);
				else
					state.SetAnimation(0, value, loop);
			}
		}

		/// <summary>Makes the skeleton and a new state, playing _animationName where the data has it.</summary>
		public override void Initialize (bool overwrite) {
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = new AnimationState(new AnimationStateData(skeleton.data));
			if (!string.IsNullOrEmpty(_animationName)) {
				Animation animation = skeleton.data.FindAnimation(_animationName);
				if (animation != null) state.SetAnimation(0, animation, loop);
			}
		}

		/// <summary>The engine's per-frame message.</summary>
		public void Update () {
			Update(Time.deltaTime);
		}

		public void Update (float deltaTime) {
			Initialize(false);
			state.Update(deltaTime * timeScale);
		}
	}
}
