/*
 * Server record of a timed chest, filled from JSON by loadFromJson and turned into a shop slot by
 * PrefabShopChest.setElement.
 */
using System;

public class ShopChest : ChestData
{
    public int idShopChest;
    public int state;
    public int shopLocation;
    public DateTime openedTime;
    public bool isActive;

    public ShopChest()
    {
        isActive = true;
    }

    public ShopChest loadFromJson(I2.Loc.SimpleJSON.JSONNode json)
    {
        idShopChest = json["idShopChest"].AsInt;
        Family_idFamily = json["Family_idFamily"].AsInt;
        shopLocation = json["shopLocation"].AsInt;
        state = json["state"].AsInt;
        type = json["type"].AsInt;

        // The current openedTime is passed with the key to SetJsonTimeToCs, and its result
        // replaces the field.
        openedTime = ServerUtilities.SetJsonTimeToCs(json, "openedTime", openedTime);

        // Returns this so the call can be chained after new ShopChest().
        return this;
    }
}
