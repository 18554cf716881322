/*
 * Keeps a foreground label and a background label showing the same text.
 */
using UnityEngine;

public class ShadowLabel : MonoBehaviour
{
	public SpriteText fgLabel;
	public SpriteText bgLabel;

	private string _text = string.Empty;

	public string text
	{
		get { return _text; }
		set
		{
			_text = value;
			fgLabel.Text = _text;
			bgLabel.Text = _text;
		}
	}
}
