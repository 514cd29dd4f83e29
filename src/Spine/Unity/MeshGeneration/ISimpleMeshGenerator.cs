/*
 * Builds a mesh from a skeleton; scale is write-only, and the last mesh is kept.
 */
using UnityEngine;

namespace Spine.Unity.MeshGeneration {
	public interface ISimpleMeshGenerator {
		Mesh GenerateMesh (Skeleton skeleton);
		float Scale { set; }
		Mesh LastGeneratedMesh { get; }
	}
}
