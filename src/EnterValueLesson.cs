/*
 * Setters that each copy one value, unchanged and unchecked, into a field of the shared static
 * Settings.levelData, most of them into its adventure section.
 */
using UnityEngine;

public class EnterValueLesson : MonoBehaviour
{
    public void SetName(string s)
    {
        Settings.levelData.name = s;
    }

    public void SetObjectif(string s)
    {
        Settings.levelData.adventure.objectif = s;
    }

    public void SetText(string s)
    {
        Settings.levelData.adventure.fenetrehaut = s;
    }

    public void SetHelp1(string s)
    {
        Settings.levelData.adventure.help1 = s;
    }

    public void SetHelp2(string s)
    {
        Settings.levelData.adventure.help2 = s;
    }

    public void SetHelp3(string s)
    {
        Settings.levelData.adventure.help3 = s;
    }

    /// <summary>
    /// Stored as given; zero or negative counts are not rejected here.
    /// </summary>
    public void SetNbStarsRequired(int nbStars)
    {
        Settings.levelData.adventure.nbStarsRequired = nbStars;
    }
}
