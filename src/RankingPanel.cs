/*
 * Shows the player's rank in a popup and lists ranked players fetched from the server. OpenPopup
 * makes the popup visible. DisplayRank splits the stored rank into a division sprite and a level
 * text, then requests the list. The server callback stores the list and rebuilds one prefab row
 * per player.
 */
using Renvevo.Api;
using Renvevo;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using static Renvevo.Api.ApiConnection.RankedUser;

public class RankingPanel : MonoBehaviour
{
    public Text level;
    public Image imgDivision;
    public List<Sprite> ranks = new List<Sprite>();
    public OpenAndClosePopupManager manager;
    public GameObject playerPrefab;
    public GameObject content;
    private List<Data> rankedUserList;
    private int currentDivision;
    private int currentLevel;
    
    public void OpenPopup()
    {
        manager.SetModeVisible();
        DisplayRank();
    }

    void DisplayRank()
    {
        // The rank packs division and level as division*10 + (level-1): rank 23 gives division 2
        // and level 4. The division indexes ranks, so the list needs a sprite for every division
        // that can occur.
        currentDivision = Main .UserData.profile.rank / 10;
        currentLevel = Main.UserData.profile.rank % 10 + 1;

        level.text = currentLevel.ToString();
        imgDivision.sprite = ranks[currentDivision];

        ApiConnection.UserLoadRankedUsers("50" , Main.UserData.profile.rank.ToString() ,CallbackLoadRankedUsers);
    }

    public void ClosePopup()
    {
        manager.SetModeHide();
    }

    void BuildPopup()
    {

        // destroy all before recreating
        for(int i = content.transform.childCount - 1 ; i >= 0; i--)
        {
            if(content.transform.GetChild(i) != null) Destroy(content.transform.GetChild(i).gameObject);
        }

        for(int i = 0 ; i < rankedUserList.Count ; i++)
        {
            GameObject o = Instantiate(playerPrefab , content.transform);
            o.GetComponent<PlayerDetail>().Build(rankedUserList[i].name , rankedUserList[i].position , rankedUserList[i].honorPoints);
        }
    }

    private void CallbackLoadRankedUsers(object dataFromServer, int errorCode = -1)
    {
        rankedUserList = (List<Data>)dataFromServer;
        BuildPopup();
    }

    public class FakeUser
    {
        public string name;
        public int honor ;
    }
}
