/*
 * Keeps one scene-wide instance that picks the player's A/B group at startup, writes it to the
 * user profile on request and reports it to the server. The server callback only logs the stored
 * value next to the current one.
 */
using UnityEngine;
using Renvevo;
using Renvevo.Api;

public class ABTestingManager : MonoBehaviour {

    /// <summary>
    /// Set by the first instance whose Start runs; any later instance destroys its own GameObject.
    /// AnalyticsCustom reads currentABTesting through this field.
    /// </summary>
    public static ABTestingManager instance;
    public int[] ABTestingNumbers; /// 2 : tuto normal ; 1 : tuto sans intro
    [HideInInspector] public int currentABTesting;

    // Use this for initialization
    void Start () {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        createABTestingNumber();

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void createABTestingNumber()
    {
        int randomIndex = largeRandom(ABTestingNumbers.Length);
        // setPlayerABTestingNumber sends whatever is held here, and this line makes that 2 for
        // every player.
        currentABTesting = 2;
        Debug.Log("Create temporary ab testing number : " + currentABTesting);
    }

    public void setPlayerABTestingNumber()
    {
        // The profile is written before the server call, so it holds the new value whether or not
        // the request succeeds.
        Main.UserData.profile.ABTestingNumber = currentABTesting;
        ApiConnection.UserSetABTesting(currentABTesting, CallBackABTestingSet);
    }

    void CallBackABTestingSet(object val_dataFromServer, int errorCode = -1)
    {
        Debug.Log(Main.UserData.profile.ABTestingNumber + " __ " + currentABTesting);
    }

    /// <summary>
    /// Draws an integer in [0, max*1000) and divides it by 1000, which gives 0 to max-1. For
    /// example, max 2 draws 0 to 1999, which becomes 0 or 1.
    /// </summary>
    private int largeRandom(int max)
    {
        var rand = UnityEngine.Random.Range(0, max * 1000);
        rand /= 1000;
        Debug.Log(rand);
        return rand;
    }
}
