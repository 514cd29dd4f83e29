/*
 * Caches AttachmentData in two levels, keyed first by skeleton hash and then by slot name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttachmentDataManager {

	Dictionary<string, Dictionary<string, AttachmentData>> _AttachmentDatas = new Dictionary<string, Dictionary<string, AttachmentData>>();

	public AttachmentDataManager () {
	}

	/// <summary>
	/// The first data added for a hash and slot pair wins, and later adds for the same pair are
	/// ignored.
	/// </summary>
	public void AddAttachmentData(string skeletonHash, string slotName, AttachmentData data) {
		if (!_AttachmentDatas.ContainsKey(skeletonHash)) {
			_AttachmentDatas.Add(skeletonHash, new Dictionary<string, AttachmentData>());
		}
		if (!_AttachmentDatas[skeletonHash].ContainsKey(slotName)) {
			_AttachmentDatas[skeletonHash].Add(slotName, data);
		}
	}
	
	/// <summary>
	/// Returns null when either the hash or the slot is absent.
	/// </summary>
	public AttachmentData GetAttachmentData(string skeletonHash, string slotName) {
		if (_AttachmentDatas.ContainsKey(skeletonHash) && _AttachmentDatas[skeletonHash].ContainsKey(slotName)) {
			return _AttachmentDatas[skeletonHash][slotName];
		}
		return null;
	}
	
	/// <summary>
	/// Empties each inner dictionary before dropping the outer entries.
	/// </summary>
	public void ClearAttachmentData() {
		foreach (KeyValuePair<string, Dictionary<string, AttachmentData>> item in _AttachmentDatas) {
			item.Value.Clear();
		}
		_AttachmentDatas.Clear();
	}
}
