/*
 * Base MonoBehaviour that gives shop item prefabs an elementName field.
 */
using UnityEngine;

public class PrefabShopItem : MonoBehaviour
{
    public string elementName;
}
