using System;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	public class TallenorUISpriteButtonData
	{
		public string normalSpriteName;
		public string pressedSpriteName;
		
		public virtual string SpriteName(bool pPressed)
		{
			return pPressed ? pressedSpriteName : normalSpriteName;
		}
	}
	
	public class TallenorUISwitchSpriteButtonData : TallenorUISpriteButtonData
	{
		public bool isOn = true;
		public string offNormalSpriteName;
		public string offPressedSpriteName;
		
		public override string SpriteName(bool pPressed)
		{
			if (isOn)
			{
				return base.SpriteName(pPressed);
			}
			
			return pPressed ? offPressedSpriteName : offNormalSpriteName;
		}
	}
	
	/// <summary>
	/// Raises NGUI's OnClick and OnPress messages as onWidgetClicked and onWidgetPressed.
	/// </summary>
	public class TallenorUIWidget<T> : MonoBehaviour where T : TallenorUISpriteButtonData, new()
	{
		public T data = new T();
		public Action<TallenorUIWidget<T>> onWidgetClicked;
		public Action<TallenorUIWidget<T>, bool> onWidgetPressed;
		
		/// <summary>
		/// Shows the pressed or the normal sprite named in data.
		/// </summary>
		public bool Pressed
		{
			set
			{
				UISprite sprite = GetComponent<UISprite>();
				
				if (sprite != null)
				{
					sprite.spriteName = data.SpriteName(value);
				}
			}
		}
		
		protected virtual void OnClick()
		{
			if (onWidgetClicked != null)
			{
				onWidgetClicked(this);
			}
		}
		
		void OnPress(bool pIsDown)
		{
			if (onWidgetPressed != null)
			{
				onWidgetPressed(this, pIsDown);
			}
		}
	}
}
