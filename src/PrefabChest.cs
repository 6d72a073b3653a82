/*
 * Shop item fields for the soft currency, hard currency and xp a chest grants.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabChest : PrefabShopItem
{
    public int softCurrencyGain;
    public int hardCurrencyGain;
    public int xpGain;
}
