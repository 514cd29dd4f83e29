// Stand-in for the Spine runtime's attachments and skins: Attachment (named), RegionAttachment (a
// textured quad with its placement and the size of its atlas region), VertexAttachment and
// MeshAttachment (vertices, UVs and triangles over an atlas region), and Skin (a type the
// attachment loader's calls name). They hold state; nothing is drawn.
using System;

namespace Spine {
	public abstract class Attachment {
		public string Name { get; private set; }

		protected Attachment (string name) {
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
		}

		public override string ToString () {
			return Name;
		}
	}

	public class RegionAttachment : Attachment {
		public float x, y, rotation, scaleX = 1, scaleY = 1, width, height;
		/// <summary>Pixel size of the atlas region before whitespace was stripped.</summary>
		public float regionOriginalWidth, regionOriginalHeight;

		public RegionAttachment (string name) : base(name) {
		}

		/// <summary>The AtlasRegion it shows.</summary>
		public object RendererObject { get; set; }

		/// <summary>Nothing is drawn, so there is no quad to rebuild from the placement.</summary>
		public void UpdateOffset () {
		}
	}

	public class VertexAttachment : Attachment {
		public float[] vertices;

		public VertexAttachment (string name) : base(name) {
		}

		public int WorldVerticesLength { get; set; }
	}

	public class MeshAttachment : VertexAttachment {
		/// <summary>UVs within the region, 0 to 1, as x,y pairs.</summary>
		public float[] regionUVs;
		/// <summary>UVs within the atlas page, as UpdateUVs makes them from regionUVs.</summary>
		public float[] uvs;
		public int[] triangles;
		public float regionOriginalWidth, regionOriginalHeight;
		internal float regionU, regionV, regionU2 = 1, regionV2 = 1;

		public MeshAttachment (string name) : base(name) {
		}

		public int HullLength { get; set; }
		public bool InheritDeform { get; set; }
		public float RegionWidth { get; set; }
		public float RegionHeight { get; set; }
		/// <summary>The AtlasRegion it shows.</summary>
		public object RendererObject { get; set; }

		/// <summary>Maps regionUVs into the region's part of the page (rotated regions are not modelled).</summary>
		public void UpdateUVs () {
			if (regionUVs == null) return;
			if (uvs == null || uvs.Length != regionUVs.Length) uvs = new float[regionUVs.Length];
			float width = regionU2 - regionU, height = regionV2 - regionV;
			for (int i = 0; i + 1 < regionUVs.Length; i += 2) {
				uvs[i] = regionU + regionUVs[i] * width;
				uvs[i + 1] = regionV + regionUVs[i + 1] * height;
			}
		}
	}

	public class Skin {
	}
}
