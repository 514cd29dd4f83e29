/*
 * Unity asset holding a three-part version number, readable as dotted text or as one integer.
 */
using UnityEngine;

namespace JalraTra.Core.Common
{
public class CommonSettings : ScriptableObject
{
	public int MajorVersion;
	public int MinorVersion;
	public int PatchVersion;

	public string Version
	{
		get { return MajorVersion.ToString() + "." + MinorVersion.ToString() + "." + PatchVersion.ToString(); }
	}

	public int ToDecimal()
	{
		// Packs the parts as digits, for example 1.2.3 gives 123. Parts stay distinct only while
		// minor and patch are 0 to 9.
		return MajorVersion * 100 + MinorVersion * 10 + PatchVersion;
	}
}
}
