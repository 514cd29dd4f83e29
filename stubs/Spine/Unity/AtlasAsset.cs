// Stand-in for spine-unity's AtlasAsset: the asset that gives a texture Atlas. The atlas files are
// missing art, so a blank AtlasAsset (the engine stand-in's placeholder) gives an atlas with no
// regions.
using UnityEngine;

namespace Spine.Unity {
	public class AtlasAsset : ScriptableObject {
		Atlas atlas;

		public Atlas GetAtlas () {
			if (atlas == null) atlas = new Atlas();
			return atlas;
		}
	}
}
