// Stand-in for the EZ GUI / SpriteManager 2 sprites: the shared sprite state (size, offset, colour,
// hiding, placeholder animations), PackedSprite, UVAnimation and SpriteText.
// Art is a blank placeholder: an animation is a name that plays for a fixed 0.5 s of game time.
using System;
using UnityEngine;

/// <summary>
/// One named placeholder animation: 5 frames at 10 frames a second, so it plays for 0.5 s.
/// </summary>
public class UVAnimation
{
	public string name;
	public float framerate = 10f;
	private int _frameCount = 5;

	public UVAnimation(string name) => this.name = name;

	public int GetFrameCount() => _frameCount;
}

/// <summary>
/// What sprites and sprite-drawn controls share: size, offset, colour, hiding and animations.
/// </summary>
public abstract class EZSprite : MonoBehaviour
{
	public float width;
	public float height;
	public Vector3 offset;
	/// <summary>Known animations; GetAnim and PlayAnim add a blank one for any new name.</summary>
	public UVAnimation[] animations = new UVAnimation[0];

	private bool _hidden;
	private int _animIndex = -1;
	private float _animStart;
	private bool _animating;

	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	public void SetOffset(Vector3 o) => offset = o;

	/// <summary>Colour is not drawn: nothing reads it back.</summary>
	public void SetColor(Color c)
	{
	}

	/// <summary>A hidden sprite or control is not drawn and takes no input.</summary>
	public void Hide(bool tf) => _hidden = tf;

	public bool IsHidden() => _hidden;

	public void UpdateCamera()
	{
	}

	public int CurAnimIndex => _animIndex;

	/// <summary>Name of the current animation, or null before any was played or set.</summary>
	public string CurAnimName => GetCurAnim()?.name;

	public UVAnimation GetAnim(string name)
	{
		int index = IndexOf(name);
		return animations[index];
	}

	public UVAnimation GetCurAnim() => _animIndex >= 0 && _animIndex < animations.Length ? animations[_animIndex] : null;

	public void PlayAnim(string name) => Play(IndexOf(name));

	public void PlayAnim(int index)
	{
		while (animations.Length <= index)
		{
			Append(new UVAnimation(animations.Length.ToString()));
		}
		Play(index);
	}

	/// <summary>Takes as long as playing forward.</summary>
	public void PlayAnimInReverse(string name) => Play(IndexOf(name));

	public bool IsAnimating()
	{
		UVAnimation anim = GetCurAnim();
		return _animating && anim != null && Time.time < _animStart + anim.GetFrameCount() / anim.framerate;
	}

	public void PauseAnim() => _animating = false;

	public void StopAnim() => _animating = false;

	/// <summary>Jumps within the current animation; the remaining frames still take their time.</summary>
	public void SetCurFrame(int index)
	{
		UVAnimation anim = GetCurAnim();
		if (anim != null)
		{
			int frame = Math.Clamp(index, 0, anim.GetFrameCount() - 1);
			_animStart = Time.time - frame / anim.framerate;
		}
	}

	/// <summary>Shows one frame of an animation without playing it.</summary>
	public void SetFrame(string anim, int frameNum)
	{
		_animIndex = IndexOf(anim);
		_animating = false;
	}

	private void Play(int index)
	{
		_animIndex = index;
		_animStart = Time.time;
		_animating = true;
	}

	private int IndexOf(string name)
	{
		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i] != null && animations[i].name == name)
			{
				return i;
			}
		}
		Append(new UVAnimation(name));
		return animations.Length - 1;
	}

	// A new array each time: clones made by Instantiate may share the old one.
	private void Append(UVAnimation anim)
	{
		UVAnimation[] grown = new UVAnimation[animations.Length + 1];
		Array.Copy(animations, grown, animations.Length);
		grown[animations.Length] = anim;
		animations = grown;
	}
}

public class PackedSprite : EZSprite
{
}

/// <summary>A text label.</summary>
public class SpriteText : MonoBehaviour
{
	private string _text = "";

	public string Text
	{
		get => _text;
		set => _text = value ?? "";
	}
}
