using System;
using System.Collections;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	public class TallenorUITransitionPlayer : MonoBehaviour
	{
		public Action<TallenorUITransitionPlayer> onUIAppeared;
		public Action<TallenorUITransitionPlayer> onUIDisappeared;
		
		public void Appear()
		{
			StartCoroutine(PlayTransition(true));
		}
		
		public void Disappear()
		{
			StartCoroutine(PlayTransition(false));
		}
		
		private IEnumerator PlayTransition(bool pAppear)
		{
			yield return new WaitForSeconds(0.3f);
			
			Action<TallenorUITransitionPlayer> finished = pAppear ? onUIAppeared : onUIDisappeared;
			
			if (finished != null)
			{
				finished(this);
			}
		}
	}
}
