/*
 * While the user data's god flag is on, it compares each key press with the next character of a
 * configured code and, once every character has been typed in order, switches on each non-null
 * object in its list; two public methods send fixed chest requests through the API connection.
 */
using UnityEngine;

public class CheatCode : MonoBehaviour {

  public string cheatCode;
  private char[] cheatCodeChar;
  private int index;

  public System.Collections.Generic.List<GameObject> gameObjectToActivate;
  public string universeCode;
  public GameObject universePanel;

  void Awake ()
  {
  }
	
  bool ToActiv;
  void Start()
  {
    ToActiv = true;
    cheatCodeChar = cheatCode.ToCharArray();
    index = 0;
  }

	void Update ()
  {
    if (!Renvevo.Main.UserData.god)
    {
      return;
    }
    if (Input.anyKeyDown)
    {
      // A wrong key restarts the match from the first character.
      if (Input.GetKeyDown(cheatCodeChar[index].ToString()))
      {
        index++;
      }
      else
      {
        index = 0;
      }
    }

    if (index == cheatCodeChar.Length)
    {
      Debug.Log("CHEAT CODE");
      index = 0;
      foreach (GameObject g in gameObjectToActivate)
      {
        if (g != null)
        {
          g.SetActive(true);
        }
      }
      ToActiv = !ToActiv;
    }
  }

  public void FillInventory()
  {
    Renvevo.Api.ApiConnection.OpenChest(5, 0, null);
  }

  public void CleanInventory()
  {
    Renvevo.Api.ApiConnection.OpenChest(6, 0, null);
  }

}
