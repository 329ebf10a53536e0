using System;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	/// <summary>
	/// The main screen mask: its colour is faded by the controller, and it takes clicks while its
	/// collider is on.
	/// </summary>
	public class TallenorUIScreenMask : MonoBehaviour
	{
		public Action onMaskClicked;
		public Color color;
		
		public bool ColliderEnabled { get; set; }
		
		void OnClick()
		{
			if (ColliderEnabled && onMaskClicked != null)
			{
				onMaskClicked();
			}
		}
	}
}
