// Stand-in for spine-unity's AtlasAsset: the asset that gives a texture Atlas. The atlas files are
// missing art, so a blank AtlasAsset (the engine stand-in's placeholder, or new AtlasAsset())
// gives an atlas with no regions. One made from an Atlas gives that.
using UnityEngine;

namespace Spine.Unity {
	public class AtlasAsset : ScriptableObject {
		Atlas atlas;

		public AtlasAsset () {
		}

		public AtlasAsset (Atlas atlas) {
			this.atlas = atlas;
		}

		public Atlas GetAtlas () {
			if (atlas == null) atlas = new Atlas();
			return atlas;
		}
	}
}
