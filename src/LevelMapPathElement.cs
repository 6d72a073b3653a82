using Renvevo.Level;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level slot on the map path: the level it shows, its name (with shadow) and its coloured image.
/// </summary>
public class LevelMapPathElement : MonoBehaviour
{
    public bool isFilled;
    public LevelData levelData;
    public Text text;
    public Text textShadow;
    public Image image;
}
