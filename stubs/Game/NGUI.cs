// Stand-in of the UI kit (NGUI): widgets keep what is set on them, buttons and list boxes run their
// handlers. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public int depth;
	public int width;
	public int height;
	public Pivot pivot;
	public Color color;
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }
	public string text;
	public int fontSize;
	public Effect effectStyle;
	public Color effectColor;
}

public class UIAtlas : Object { }

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public readonly List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	/// <summary>
	/// Runs the click handlers whether or not the button is enabled; NGUI's own OnClick skips them
	/// while the button is disabled.
	/// </summary>
	public void OnClick()
	{
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIPopupList : MonoBehaviour
{
	public readonly List<string> items = new List<string>();
	public readonly List<EventDelegate> onChange = new List<EventDelegate>();
	string selected;

	public string value {
		get { return selected; }
		set { selected = value; EventDelegate.Execute(onChange); }
	}
}

public class EventDelegate
{
	public delegate void Callback();
	Callback callback;

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate { callback = callback });
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray()) d.callback();
	}
}

public static class NGUITools
{
	public static T AddChild<T>(GameObject parent) where T : Component, new()
	{
		GameObject child = new GameObject(typeof(T).Name);
		child.transform.SetParent(parent.transform);
		return child.AddComponent<T>();
	}
}
