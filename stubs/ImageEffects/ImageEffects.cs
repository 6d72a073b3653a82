// Stand-in for the Unity image effects on the editor camera (OutlineEffect, Bloom, Vignetting, SunShafts): components that are switched on and off; nothing is drawn.
using UnityEngine;

public class OutlineEffect : MonoBehaviour { }

public class Bloom : MonoBehaviour { }

public class Vignetting : MonoBehaviour { }

public class SunShafts : MonoBehaviour { }
