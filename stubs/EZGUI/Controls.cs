// Stand-in for the EZ GUI controls: pointer events and input delegates, the shared control state
// (enabled, text, method to invoke, click sound) and UIButton, UIButton3D, UIStateToggleBtn,
// UISlider and UITextField. Input arrives through EZInput (the program's typed commands).
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, TAP, MOVE_OFF, RELEASE, DRAG }

	public INPUT_EVENT evt;
	public EZControl targetObj;
	public float activeTime;
}

/// <summary>
/// What every control shares. Input delegates are kept beside the control, not in a field, so a
/// copy made by Instantiate starts without them (the engine does not copy delegates either).
/// </summary>
public abstract class EZControl : EZSprite
{
	private static readonly ConditionalWeakTable<EZControl, EZInputDelegate> _delegates =
		new ConditionalWeakTable<EZControl, EZInputDelegate>();

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public AudioSource soundOnClick;

	public bool controlIsEnabled = true;

	private string _text = "";

	public string Text
	{
		get => _text;
		set => _text = value ?? "";
	}

	public void SetInputDelegate(EZInputDelegate del) => _delegates.AddOrUpdate(this, del);

	public void AddInputDelegate(EZInputDelegate del)
	{
		EZInputDelegate old;
		_delegates.TryGetValue(this, out old);
		_delegates.AddOrUpdate(this, old + del);
	}

	/// <summary>Sends one pointer event to the input delegates.</summary>
	internal void SendEvent(POINTER_INFO.INPUT_EVENT evt)
	{
		EZInputDelegate del;
		if (_delegates.TryGetValue(this, out del) && del != null)
		{
			POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this, activeTime = Time.time };
			del(ref ptr);
		}
	}

	/// <summary>
	/// What follows the pointer events: methodToInvoke on scriptWithMethodToInvoke (any visibility,
	/// no arguments; an IEnumerator result runs as a coroutine), then the click sound.
	/// </summary>
	internal void Fire()
	{
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			MethodInfo method = FindMethod(scriptWithMethodToInvoke.GetType(), methodToInvoke);
			if (method == null)
			{
				Debug.LogError("Trying to invoke method " + scriptWithMethodToInvoke.GetType().Name + "." + methodToInvoke + ": it does not exist");
			}
			else
			{
				object result;
				try
				{
					result = method.Invoke(scriptWithMethodToInvoke, null);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					throw;
				}
				if (result is IEnumerator routine)
				{
					scriptWithMethodToInvoke.StartCoroutine(routine);
				}
			}
		}
		if (soundOnClick != null)
		{
			soundOnClick.Play();
		}
	}

	private static MethodInfo FindMethod(Type type, string name)
	{
		for (; type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				return method;
			}
		}
		return null;
	}
}

public class UIButton : EZControl
{
	public enum CONTROL_STATE { NORMAL, ACTIVE }

	/// <summary>The state only changes the art, which is not drawn.</summary>
	public void SetControlState(CONTROL_STATE s)
	{
	}
}

/// <summary>A control on a 3D object (a troop on the board).</summary>
public class UIButton3D : EZControl
{
}

/// <summary>A button that steps through named states on each tap.</summary>
public class UIStateToggleBtn : EZControl
{
	/// <summary>The state names in tap order.</summary>
	private static readonly string[] _states = { "Unchecked", "Checked" };

	private int _state;

	public string StateName => _states[_state];

	/// <summary>An unknown name leaves the state as it is.</summary>
	public void SetToggleState(string stateName)
	{
		int index = Array.IndexOf(_states, stateName);
		if (index >= 0)
		{
			_state = index;
		}
	}

	internal void ToggleState() => _state = (_state + 1) % _states.Length;
}

public class UISlider : EZControl
{
	private float _value;

	/// <summary>Kept within 0..1.</summary>
	public float Value
	{
		get => _value;
		set => _value = Math.Clamp(value, 0f, 1f);
	}
}

public class UITextField : EZControl
{
}
