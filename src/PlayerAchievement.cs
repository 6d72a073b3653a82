/*
 * Serializable pairing of an achievement id with the level unlocked for it.
 */
using System;

[Serializable]
public class PlayerAchievement
{
    public int AchievementData_idAchievementData;
    public int unlockedLevel;
}
