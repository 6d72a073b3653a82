using UnityEngine;
using UnityEngine.UI;


public class DynamicGrid : MonoBehaviour {

    public Vector2 size16_9;
    public Vector2 size4_3;

	void Start ()
    {
        // The aspect ratio times 100, rounded up. 1920x1080 gives 177.78, which becomes 178 and
        // equals ratio16_9.
        int screenRation = Mathf.CeilToInt(((float)Screen.width / (float)Screen.height) * 100);
        int ratio16_9 = Mathf.CeilToInt(177.777777777777f);

        if(screenRation == ratio16_9)
        {
            GetComponent<GridLayoutGroup>().cellSize = size16_9;
        }
        else
        {
            GetComponent<GridLayoutGroup>().cellSize = size4_3;
        }
    }
}
