/*
 * Builds a mesh with materials from a range of submesh instructions, with optional normals.
 */
using UnityEngine;
using Spine;

namespace Spine.Unity.MeshGeneration {
	public interface ISubmeshSetMeshGenerator {
		MeshAndMaterials GenerateMesh (ExposedList<SubmeshInstruction> instructions, int startSubmesh, int endSubmesh);
		bool GenerateNormals { get; set; }
	}
}
