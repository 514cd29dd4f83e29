// Stand-in for the Spine runtime's texture atlas: Atlas (named regions), AtlasPage (its
// texture material in rendererObject), AtlasRegion (a named rectangle of a page: its UVs and pixel
// sizes) and AtlasAttachmentLoader (makes region and mesh attachments showing a region found by
// name in its atlases). No atlas file is read: the atlas art is missing, so a blank AtlasAsset
// gives an atlas with no regions.
using System;
using System.Collections.Generic;

namespace Spine {
	public class AtlasPage {
		/// <summary>What the engine draws the page with (a Material in Unity).</summary>
		public object rendererObject;
	}

	public class AtlasRegion {
		public AtlasPage page;
		public string name;
		public float u, v, u2, v2;
		public int width, height, originalWidth, originalHeight;
	}

	public class Atlas {
		readonly List<AtlasRegion> regions;

		/// <summary>An atlas with no regions.</summary>
		public Atlas () : this(new List<AtlasRegion>()) {
		}

		/// <summary>An atlas of these regions (each pointing at its page).</summary>
		public Atlas (List<AtlasRegion> regions) {
			if (regions == null) throw new ArgumentNullException("regions");
			this.regions = regions;
		}

		/// <summary>The first region of that name, or null.</summary>
		public AtlasRegion FindRegion (string name) {
			foreach (AtlasRegion region in regions)
				if (region.name == name) return region;
			return null;
		}
	}

	public class AtlasAttachmentLoader {
		readonly Atlas[] atlasArray;

		public AtlasAttachmentLoader (params Atlas[] atlasArray) {
			if (atlasArray == null) throw new ArgumentNullException("atlasArray");
			this.atlasArray = atlasArray;
		}

		/// <summary>The first region of that name in the atlases, or null.</summary>
		public AtlasRegion FindRegion (string name) {
			foreach (Atlas atlas in atlasArray) {
				AtlasRegion region = atlas.FindRegion(name);
				if (region != null) return region;
			}
			return null;
		}

		/// <summary>A region attachment named name showing the region named path; throws where there is none.</summary>
		public RegionAttachment NewRegionAttachment (Skin skin, string name, string path) {
			AtlasRegion region = RequireRegion(path, name, "region");
			RegionAttachment attachment = new RegionAttachment(name);
			attachment.RendererObject = region;
			attachment.regionOriginalWidth = region.originalWidth;
			attachment.regionOriginalHeight = region.originalHeight;
			return attachment;
		}

		/// <summary>A mesh attachment named name showing the region named path; throws where there is none.</summary>
		public MeshAttachment NewMeshAttachment (Skin skin, string name, string path) {
			AtlasRegion region = RequireRegion(path, name, "mesh");
			MeshAttachment attachment = new MeshAttachment(name);
			attachment.RendererObject = region;
			attachment.regionU = region.u;
			attachment.regionV = region.v;
			attachment.regionU2 = region.u2;
			attachment.regionV2 = region.v2;
			attachment.RegionWidth = region.width;
			attachment.RegionHeight = region.height;
			attachment.regionOriginalWidth = region.originalWidth;
			attachment.regionOriginalHeight = region.originalHeight;
			return attachment;
		}

		AtlasRegion RequireRegion (string path, string name, string kind) {
			AtlasRegion region = FindRegion(path);
			if (region == null) throw new ArgumentException("Region not found in atlas: " + path + " (" + kind + " attachment: " + name + ")");
			return region;
		}
	}
}
