// Stand-in for spine-unity's SpineSlot attribute: marks a string field as naming a slot (in the
// editor it offers the skeleton's slot names). It changes nothing at run time.
using System;

namespace Spine.Unity {
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineSlot : Attribute {
		public string startsWith;
		public string dataField;
		public bool containsBoundingBoxes;
		public bool includeNone;

		public SpineSlot (string startsWith = "", string dataField = "", bool containsBoundingBoxes = false, bool includeNone = true) {
			this.startsWith = startsWith;
			this.dataField = dataField;
			this.containsBoundingBoxes = containsBoundingBoxes;
			this.includeNone = includeNone;
		}
	}
}
