using UnityEngine;

namespace RenreRia.SceneManagement
{
	public abstract class TallenorSceneManagerBase : MonoBehaviour
	{
		protected ITallenorSceneManagerController mMainController;
		private bool mIsPlaying;
		
		public virtual ITallenorSceneManagerController MainController
		{
			set
			{
				mMainController = value;
			}
		}
		
		protected virtual bool AllowSceneTouch
		{
			get
			{
				return mIsPlaying;
			}
		}
		
		void Start()
		{
			Init();
			PlayStart();
		}
		
		protected virtual void Init()
		{
		}
		
		/** return:
		*	false:	not handled
		*	true:	handled
		*/
		public virtual bool ProcessBackEvent()
		{
			return false;
		}
		
		protected virtual void PlayStart()
		{
			mIsPlaying = true;
		}
		
		protected virtual void PlayEnd()
		{
			mIsPlaying = false;
			mMainController.SceneManagerPlayEnded();
		}
	}
}
