/*
 * Links a slider thumb to a scroll view. Mostly vertical drags scroll the view, and mostly
 * horizontal drags move the thumb between local x 12 and 292 and set the slider value to match.
 * When the slider value changes, the thumb is moved back to the matching position.
 */
using UnityEngine;

public class GameSliderDrag : MonoBehaviour {
	public UISlider mSlider;
	public UIScrollView mScrollView;
	public bool isNeedReset = false;
	public float mDragDisValue = 0 ;
	
	private float mScrollValue = 0;
	private float mSliderDragFactorValue = 15f;
	
	void Start()
	{
		mSlider.onChange.Add(new EventDelegate(OnSliderValueChange));
		// Scales horizontal drag speed to screen width, so a 1024 px wide screen gives a factor of
		// 30.
		mSliderDragFactorValue = 2048f / Screen.width * 15;
		UIEventListener.Get(this.gameObject).onDrag = OnDragThumb;
	}
	
	private void OnDragThumb(GameObject pObj, Vector2 pPos){
		float factorY = Mathf.Abs( pPos.y );
		float factorX = Mathf.Abs( pPos.x );
		
		if( factorY >= factorX ){
			mScrollValue = pPos.y / 300f;
			mScrollView.Scroll( mScrollValue );
		}
		else{
			mDragDisValue += Time.deltaTime * pPos.x * mSliderDragFactorValue ;
			mDragDisValue = Mathf.Clamp( mDragDisValue , 12 , 292 ) ;
			// Maps x 12..292 onto 0..1, so x 152 gives 0.5; OnSliderValueChange applies the
			// inverse mapping.
			mSlider.value = (mDragDisValue - 12f) / 280f;
			transform.localPosition = new Vector3(mDragDisValue,transform.localPosition.y,transform.localPosition.z);
		}
	}
	
	void OnSliderValueChange()
	{
		mDragDisValue = mSlider.value*280+12;
		transform.localPosition = new Vector3(mDragDisValue,transform.localPosition.y,transform.localPosition.z);
	}
}
