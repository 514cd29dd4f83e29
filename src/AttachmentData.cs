/*
 * Captures the layout of a Spine region or mesh attachment so it can later be written back onto a
 * replacement attachment. The region constructor keeps offset, rotation, scale, size and a
 * pixels-per-unit density, while the mesh constructor keeps the vertex, UV and triangle arrays and
 * averages the vertex pairs into a center point. For mesh data, CacheTimelines gathers matching
 * deform timelines, and ApplyData later repoints them at the target. CreateScaledMesh writes
 * resized and rotated vertices into a new array on the target.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using LitJson;
using JalraTra.Core.Common;

public class AttachmentData {
	public string OriginalName;
	float _Y;
	float _X;
	float _ScaleX;
	float _ScaleY;
	float _UnitWidth;
	float _PixelsPerUnit;
	float _Rotation;
	float _OriginalHeight;
	float _OriginalWidth;
	bool _isMesh;

	float[] _Vertices;
	float[] _UVs;
	float[] _RegionUVs;
	int[] _Triangles;
	int _Hull;
	bool _InheritDeform;
	int _WorldVerticesLength;
	List<DeformTimeline> _Timelines;
	Vector2 _CenterPoint;
	float _VariantScale = 1f;


	public AttachmentData (RegionAttachment attachment) {
		_Y = attachment.y;
		_X = attachment.x;
		_Rotation = attachment.rotation;
		_ScaleX = attachment.scaleX;
		_ScaleY = attachment.scaleY;
		_UnitWidth = attachment.width;
		_OriginalHeight = attachment.regionOriginalHeight;
		_OriginalWidth = attachment.regionOriginalWidth;
		// Pixel density of the source region, later used to size a new region. For example, 200
		// original pixels over a width of 2 units gives 100, so a 400 pixel replacement becomes 4
		// units wide.
		_PixelsPerUnit = _OriginalWidth / _UnitWidth;
		OriginalName = attachment.Name;
		//mesh
		_isMesh = false;
		_Vertices = null;
		_UVs = null;
		_RegionUVs = null;
		_Triangles = null;
		_Timelines = null;
		_Hull = 0;
		_CenterPoint = Vector2.zero;
		_InheritDeform = false;
		_WorldVerticesLength = 0;
		_VariantScale = 1f;
	}

	public AttachmentData(MeshAttachment attachment) {
		_isMesh = true;
		_Vertices = attachment.vertices;
		_UVs = attachment.uvs;
		_RegionUVs = attachment.regionUVs;
		_Triangles = attachment.triangles;
		_Hull = attachment.HullLength;
		_Timelines = new List<DeformTimeline>();
		OriginalName = attachment.Name;
		_InheritDeform = attachment.InheritDeform;
		_WorldVerticesLength = attachment.WorldVerticesLength;
		_CenterPoint = Vector2.zero;
		// Counts x,y pairs and sums them into an average. For example, vertices [0,0,2,4] give a
		// center of (1,2); a trailing odd value is skipped by the Length - 1 bound.
		int count = 0;
		for (int i = 0; i < _Vertices.Length - 1; i += 2) {
			count++;
		   _CenterPoint.x += _Vertices[i];
		   _CenterPoint.y += _Vertices[i + 1];
		}
		_CenterPoint = _CenterPoint / count;
		//region
		_Y = 0f;
		_X = 0f;
		_Rotation = 0f;
		// Region fields are zeroed because ApplyData for regions refuses mesh data.
		_ScaleX = 0f;
		_ScaleY = 0f;
		_UnitWidth = 0f;
		_OriginalHeight = attachment.regionOriginalHeight;
		_OriginalWidth = attachment.regionOriginalWidth;
		_PixelsPerUnit = 0f;
		//mesh
		_VariantScale = 1f;
	}

	public bool isMesh {
		get {
			return _isMesh;
		}
	}

	/// <summary>
	/// Scans every animation for deform timelines whose attachment name matches. Only mesh-built
	/// data has a list to fill, and each call appends again, so calling twice stores duplicates.
	/// </summary>
	public void CacheTimelines(SkeletonData data, MeshAttachment attachment) {
		foreach (Spine.Animation anim in data.Animations) {
			foreach (Timeline t in anim.Timelines) {
				if (t is DeformTimeline) {
					var deformTimeline = (DeformTimeline)t;
					if (deformTimeline.attachment.Name == attachment.Name) {
						_Timelines.Add(deformTimeline);
					}
				}
			}
		}
	}

	public void ApplyData (RegionAttachment attachment, bool applySize = true, bool applyDirectVariant = false){
		if (isMesh) {
			Debug.LogError ("trying to apply mesh attachment data to region Attachment");
			return;
		}
		attachment.y = _Y;
		attachment.x = _X;
		attachment.rotation = _Rotation;
		if (applySize) {
			// Direct variant keeps only the sign of the stored scale: a stored -2 with a variant
			// of 1.5 gives -1.5. The other branch multiplies, giving -3.
			if (applyDirectVariant) {
				attachment.scaleX = _VariantScale * Mathf.Sign(_ScaleX);
				attachment.scaleY = _VariantScale * Mathf.Sign(_ScaleY);
			} else {
				attachment.scaleX = _ScaleX * _VariantScale;
				attachment.scaleY = _ScaleY * _VariantScale;
			}
			// Size comes from the new attachment's own pixel size divided by the cached density.
			// This lets a region of a different resolution keep the same pixel scale.
			attachment.height = attachment.regionOriginalHeight / _PixelsPerUnit;
			attachment.width = attachment.regionOriginalWidth / _PixelsPerUnit;
		} else {
			attachment.scaleX = _ScaleX;
			attachment.scaleY = _ScaleY;
		}
		// Recomputes the attachment's corner offsets so the new position, rotation, scale and size
		// take effect.
		attachment.UpdateOffset ();
	}

	public void ApplyData(MeshAttachment attachment) {
		if (!isMesh) {
			Debug.LogError("trying to apply regionAttachment data to mesh attachment");
			return;
		}
		// Clones are assigned so later edits to the attachment leave the cached arrays untouched.
		attachment.vertices = (float[])_Vertices.Clone();
		attachment.uvs = (float[])_UVs.Clone();
		attachment.regionUVs = (float[])_RegionUVs.Clone();
		attachment.triangles = (int[])_Triangles.Clone();
		attachment.HullLength = _Hull;
		attachment.InheritDeform = _InheritDeform;
		attachment.WorldVerticesLength = _WorldVerticesLength;

		attachment.UpdateUVs();
		// Deform timelines were cached against the old attachment; repointing them lets their keys
		// drive this one.
		for (int i = 0; i < _Timelines.Count ; i++) {
			_Timelines[i].attachment = attachment;
		}
	}

	/// <summary>
	/// This fixes up the mesh issues because spine mesh skinning is a bit more complicated.
	/// </summary>
	/// <param name="attachment">Attachment.</param>
	public void CreateScaledMesh(MeshAttachment attachment) {
		//create a new vertex array so that we don't dirty the cached vertices
		attachment.vertices = new float[_Vertices.Length];
		//our scale is different than the spine mesh scale
		float xScale = attachment.RegionWidth / _OriginalWidth;
		float yScale = attachment.RegionHeight / _OriginalHeight;
		// Mesh-built data has a _Rotation of 0, which gives sin 0 and cos 1, so the rotation
		// leaves positions unchanged.
		float degrees = -_Rotation * Mathf.Deg2Rad;
		float sin = Mathf.Sin(degrees);
		float cos = Mathf.Cos(degrees);
		for(int i = 0; i < _Vertices.Length; i += 2) {
			Vector2 pos = new Vector2(_Vertices[i], _Vertices[i+1]);
			// The center is scaled before use. With xScale 2, center.x 1 and a vertex x of 3: the
			// center becomes 2, the offset 1 doubles to 2, and adding the center back gives 4.
			Vector2 center = new Vector2(_CenterPoint.x * xScale, _CenterPoint.y * yScale);
			pos -= center;
			pos.x *= xScale;
			pos.y *= yScale;
			pos += center;
			attachment.vertices[i] = cos * pos.x - sin * pos.y;
			attachment.vertices[i+1] = sin * pos.x + cos * pos.y;
		}
	}
}
