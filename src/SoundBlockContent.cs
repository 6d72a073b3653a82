/*
 * Maps sound indexes to display names and resource file names for sound blocks, using a static
 * list built once from a fixed table. Each static lookup first checks the index, then reads that
 * entry. GetAudioClip loads the clip from Resources under the default folder, and GetIndexByName
 * does the reverse lookup from a display name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class SoundBlockContent
{
    /// <summary>
    /// Prefix for Resources.Load; file names are appended directly, so it must keep its trailing
    /// slash.
    /// </summary>
    public static string defaultPath = "SoundBlocks/";
    /// <summary>
    /// Set only for entries 27 to 29, the three music tracks in the table.
    /// </summary>
    public bool isMusic = false;
    public string soundName;
    public string fileName;

    /// <summary>
    /// Lookups index this list directly by sound index, so entry i is built with index i, for the
    /// 32 sounds of the table below, before any lookup.
    /// </summary>
    public static List<SoundBlockContent> list = Enumerable.Range(0, 32).Select(i => new SoundBlockContent(i)).ToList();
    /// <summary>
    /// Equals the entry's position in list, and is the value GetIndexByName returns.
    /// </summary>
    public int index = -1;

    /// <summary>
    /// An index outside 0 to 31 gives an entry with null names and only a log message.
    /// </summary>
    public SoundBlockContent(int i)
    {
        index = i;
        switch (i)
        {
            case 0: soundName = "Do"; fileName = "DO"; break;//Do 
            case 1: soundName = "Re"; fileName = "RE"; break;//RE
            case 2: soundName = "Mi"; fileName = "MI"; break;//Mi
            case 3: soundName = "Fa"; fileName = "FA"; break;//Fa
            case 4: soundName = "Sol"; fileName = "SOL"; break;//Sol
            case 5: soundName = "La"; fileName = "LA"; break;//La
            case 6: soundName = "Si"; fileName = "SI"; break;//Si
            case 7: soundName = "Boing1"; fileName = "boing_1"; break;//boing_1  
            case 8: soundName = "Boing2"; fileName = "boing_2"; break;//boing_2
            case 9: soundName = "Bubble"; fileName = "Bubblegum_Pop"; break;//Bubblegum_Pop 
            case 10: soundName = "Glass"; fileName = "KnockTVGlass"; break;//KNOCK TV GLASS
            case 11: soundName = "Ball"; fileName = "SlimBall"; break;//SLIMBALL
            case 12: soundName = "Boar"; fileName = "Boar"; break;//Boar
            case 13: soundName = "Bird"; fileName = "Bird"; break;//Bird
            case 14: soundName = "Clock"; fileName = "Clock"; break;//Clock
            case 15: soundName = "Witch"; fileName = "SorLaugh"; break;//SorLaugh
            case 16: soundName = "Spell 1"; fileName = "EnergyBall"; break;//energy_ball
            case 17: soundName = "Spell 2"; fileName = "Magic"; break;//magic
            case 18: soundName = "Spell 3"; fileName = "Transformation"; break;//Transformation
            case 19: soundName = "Girl"; fileName = "GirlLaugh"; break;//GirlLaugh
            case 20: soundName = "Boy"; fileName = "BoyLaugh"; break;//BoyLaugh 
            case 21: soundName = "Woman"; fileName = "AlloWoman"; break;//AlloWoman
            case 22: soundName = "Man"; fileName = "AlloMan"; break;//AlloMan
            case 23: soundName = "Zzz"; fileName = "sleep"; break;//sleep
            case 24: soundName = "Meow"; fileName = "CatMeow"; break;//CatMeow 
            case 25: soundName = "Exp 1"; fileName = "lightExplosion"; break;//lightex
            case 26: soundName = "Exp 2"; fileName = "heavyExplosion"; break;//heavyex

            case 27: soundName = "Forest"; fileName = "MUSIC1"; isMusic = true; break;//MUSIC1
            case 28: soundName = "School"; fileName = "MUSIC2"; isMusic = true; break;//MUSIC2
            case 29: soundName = "Dungeon"; fileName = "MUSIC3"; isMusic = true; break;//MUSIC3

            case 30: soundName = "Jump01"; fileName = "jump_01"; break;//jump_01 
            case 31: soundName = "Jump02"; fileName = "jump_02"; break;//jump_02

            default:
                Debug.Log("special index in SoundBlockContent: " + i);
                break;
        }
    }

    /// <summary>
    /// Example: index 4 loads the resource at SoundBlocks/SOL; a bad index returns null.
    /// </summary>
    public static AudioClip GetAudioClip(int i)
    {
        if (!IsExistingInSoundList(i))
            return null;

        return Resources.Load<AudioClip>(defaultPath + list[i].fileName);
    }
    /// <summary>
    /// A bad index returns false, the same as a non-music sound, so callers cannot tell the two
    /// apart.
    /// </summary>
    public static bool GetIsMusic(int i)
    {
        if (!IsExistingInSoundList(i))
            return false;

        return list[i].isMusic;
    }
    /// <summary>
    /// A bad index returns null.
    /// </summary>
    public static string GetName(int i)
    {
        if (!IsExistingInSoundList(i))
            return null;

        return list[i].soundName;

    }
    /// <summary>
    /// Guards every lookup: rejects a null or empty list, a negative index, an index at or past the
    /// end, or a null entry. The log text names GetAudioClip even when another method calls this.
    /// </summary>
    static bool IsExistingInSoundList(int i)
    {
        if (list == null || list.Count < 1 || i < 0 || i >= list.Count || list[i] == null)
        {
            Debug.LogError("Error in GetAudioClip, out of range");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Linear scan with an exact, case-sensitive match on the display name, not the file name;
    /// returns the first match or -1, so "Spell 2" gives 17 while "Magic" gives -1.
    /// </summary>
    public static int GetIndexByName(string pName)
    {
        foreach (SoundBlockContent sbc in list)
        {
            if (sbc.soundName == pName)
                return sbc.index;
        }

        return -1;

    }
}
