/*
 * Pairs a save name with its JSON text and records the local time at creation.
 */
using System;

public class SerializedGame
{
    public string name;
    public string jsonString;
    public DateTime savedDateTime;

    public SerializedGame(string n, string json)
    {
        name = n;
        jsonString = json;
        savedDateTime = DateTime.Now;
    }
}
