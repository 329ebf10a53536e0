using UnityEngine;

namespace RenreRia.GlobalCommon
{
	public static class TallenorGlobalDefs
	{
		public static bool Settings_MusicIsOn = true;
		
		/// <summary>
		/// Instantiates pPrefab under pParent with an identity local transform.
		/// </summary>
		public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
		{
			GameObject child = Object.Instantiate(pPrefab) as GameObject;
			child.transform.parent = pParent.transform;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			child.transform.localScale = Vector3.one;
			return child;
		}
	}
	
	public static class TallenorPlatformSpecialSettings
	{
		public const string LocalPathProtocalHeader = "file://";
	}
}
