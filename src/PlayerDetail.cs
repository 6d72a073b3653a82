/*
 * Fills one leaderboard row with a player's name, rank and honor. It switches the slot sprite to
 * the highlight sprite when the name matches the current user's.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDetail : MonoBehaviour
{
    public Text playerName;
    public Text playerRank;
    public Text playerHonor;
    public Image Tops;
    public Image mySlot;

    [Header("Tops")]
    public Sprite first;
    public Sprite second;
    public Sprite third;
    public Sprite topTen;
    public Sprite myName;

    public void Build(string username, int rank, int honor)
    {
        playerName.text = username;
        playerRank.text = rank.ToString();
        playerHonor.text = honor.ToString();

        // This is an exact string comparison, so a difference in letter case counts as another
        // player.
        if (username == Renvevo.Main.UserData.username)
        {
            mySlot.sprite = myName;
        }

        if (rank < 10)
        {
            AttributeTops();
        }
    }

    void AttributeTops()
    {
    }
}
