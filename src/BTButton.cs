using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The game's own UIButton subclass: adds a texture tiling offset; otherwise used exactly
/// like UIButton.</summary>
public class BTButton : UIButton
{
	public Vector2 tilingOffset;
}
