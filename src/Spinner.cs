using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Busy indicator in the options menu's modal wait panel; only .gameObject is used.</summary>
public class Spinner : MonoBehaviour { }
