using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the Dropdown on this object with the translations of keysI18N, one option a key, in order
/// (so the selected index keeps its meaning).
/// </summary>
[RequireComponent(typeof(Dropdown))]
public class DropdownI18N : MonoBehaviour
{
    public string[] keysI18N;

    public void actualize()
    {
        Dropdown dropdown = GetComponent<Dropdown>();
        List<string> options = new List<string>();
        foreach (string key in keysI18N)
            options.Add(LocalizationManager.GetTermTranslation(key));
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
        dropdown.RefreshShownValue();
    }
}
