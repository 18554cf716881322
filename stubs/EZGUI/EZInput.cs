// Stand-in for the EZ GUI input manager: the program's typed commands (tap, tap2, slide, type,
// toggle) reach the EZ GUI controls here, and `show` asks here what the controls on an object show.
// Each command returns null when the control took the input, or a short reason when it ignored it.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class EZInput
{
	/// <summary>PRESS, TAP, RELEASE to the input delegates (a toggle steps its state first), then the method and sound.</summary>
	public static string Tap(GameObject go)
	{
		EZControl control;
		string refusal = Check(go, out control);
		if (refusal == null)
		{
			(control as UIStateToggleBtn)?.ToggleState();
			Send(control, POINTER_INFO.INPUT_EVENT.PRESS, POINTER_INFO.INPUT_EVENT.TAP, POINTER_INFO.INPUT_EVENT.RELEASE);
		}
		return refusal;
	}

	/// <summary>Two taps at the same game time.</summary>
	public static string DoubleTap(GameObject go) => Tap(go) ?? Tap(go);

	/// <summary>Sets a slider's value; its delegates get DRAG then RELEASE, then the method runs. A scroll list scrolls to the value instead.</summary>
	public static string Slide(GameObject go, float value)
	{
		UIScrollList list = go == null ? null : go.GetComponent<UIScrollList>();
		if (list != null)
		{
			if (!EngineLoop.IsOnScreen(go))
			{
				return go.activeInHierarchy ? "off screen" : "inactive";
			}
			list.ScrollListTo(value);
			return null;
		}
		UISlider slider;
		string refusal = Check(go, out slider);
		if (refusal == null)
		{
			slider.Value = value;
			Send(slider, POINTER_INFO.INPUT_EVENT.DRAG, POINTER_INFO.INPUT_EVENT.RELEASE);
		}
		return refusal;
	}

	/// <summary>Sets a text field's text, then the method runs.</summary>
	public static string Type(GameObject go, string text)
	{
		UITextField field;
		string refusal = Check(go, out field);
		if (refusal == null)
		{
			field.Text = text;
			Send(field);
		}
		return refusal;
	}

	/// <summary>A tap on a state toggle button.</summary>
	public static string Toggle(GameObject go)
	{
		UIStateToggleBtn toggle;
		return Check(go, out toggle) ?? Tap(go);
	}

	/// <summary>
	/// One line of what the EZ GUI components on the object show, e.g.
	/// <c>"text" anim=Idle disabled hidden state=On value=0.5</c>; "" when nothing applies.
	/// </summary>
	public static string Describe(GameObject go)
	{
		if (go == null)
		{
			return "";
		}
		List<string> parts = new List<string>();
		SpriteText label = go.GetComponent<SpriteText>();
		EZSprite sprite = go.GetComponent<EZSprite>();
		EZControl control = sprite as EZControl;
		UIScrollList list = go.GetComponent<UIScrollList>();
		if (label != null)
		{
			parts.Add(Quote(label.Text));
		}
		if (control is UITextField || (control != null && control.Text.Length > 0))
		{
			parts.Add(Quote(control.Text));
		}
		if (sprite != null && sprite.CurAnimName != null)
		{
			parts.Add("anim=" + sprite.CurAnimName);
		}
		if (control != null && !control.controlIsEnabled)
		{
			parts.Add("disabled");
		}
		if (sprite != null && sprite.IsHidden())
		{
			parts.Add("hidden");
		}
		if (control is UIStateToggleBtn toggle)
		{
			parts.Add("state=" + toggle.StateName);
		}
		if (control is UISlider slider)
		{
			parts.Add("value=" + slider.Value.ToString("0.###", CultureInfo.InvariantCulture));
		}
		if (list != null)
		{
			parts.Add("items=" + list.Count);
		}
		return string.Join(" ", parts);
	}

	// Null when the object has a control of that kind that takes input now, else why not.
	private static string Check<T>(GameObject go, out T control) where T : EZControl
	{
		control = go == null ? null : go.GetComponent<EZControl>() as T;
		if (control == null)
		{
			return "no control";
		}
		if (!go.activeInHierarchy)
		{
			return "inactive";
		}
		if (!control.enabled || !control.controlIsEnabled)
		{
			return "disabled";
		}
		if (control.IsHidden())
		{
			return "hidden";
		}
		return EngineLoop.IsOnScreen(go) ? null : "off screen";
	}

	/// <summary>
	/// An exception in a handler is logged and the game goes on, as in the engine.
	/// </summary>
	private static void Send(EZControl control, params POINTER_INFO.INPUT_EVENT[] events)
	{
		try
		{
			foreach (POINTER_INFO.INPUT_EVENT evt in events)
			{
				control.SendEvent(evt);
			}
			control.Fire();
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	private static string Quote(string text) => "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";
}
