/*
 * Lets a click or tap outside CreateMenuManager's open bubble move the selection to another grid
 * point. Start caches each grid point's transform, sprite bounds and LevelElement. Update converts
 * the pointer to world space and finds the first cached bounds that contain it. When an element is
 * already selected and the hit is a different one, it becomes the selected element and its
 * OnMouseDown is triggered.
 */
using UnityEngine;
using Renvevo.Utilities;
using MaterialUI;
using System.Collections.Generic;
using System.Linq;

public class EditMenuSelector : MonoBehaviour
{

    List<Level> levels = new List<Level>();

    /// <summary>
    /// Snapshot of one grid point. structManuallySet is true for entries built from the grid and
    /// false for the empty value returned on a miss.
    /// </summary>
    struct Level
    {
        public Transform transform;
        public GameObject gameObject;
        public Bounds bounds;
        public bool isSelected;
        public LevelElement script;
        public bool structManuallySet;
    }

    // Use this for initialization
    void Start()
    {
        fillLevelStructList();
    }

    // Update is called once per frame
    void Update()
    {
        bool isMouseClicked = Input.GetMouseButtonDown(0);
        // True on every frame that exactly one touch is held, not only when the touch begins.
        bool isSingleTouch = Input.touchCount == 1;

        if (CreateMenuManager.instance.currentBubble != null)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(CreateMenuManager.instance.currentBubble.GetComponent<RectTransform>(), Common.CursorWorldPos))
            {
                if (isMouseClicked || isSingleTouch)
                {
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint(isSingleTouch == false ? Input.mousePosition : (Vector3)Input.GetTouch(0).position);
                    mousePos.z = -1;

                    Level obj = FindObjectClickedOn(mousePos);

                    if (obj.structManuallySet == true && LevelElement.selectedElement != null && LevelElement.selectedElement != obj.gameObject)
                    {
                        LevelElement.selectedElement = obj.gameObject;
                        obj.isSelected = true;
                        // Invoke calls OnMouseDown by name after a 0.1 second delay.
                        obj.script.Invoke("OnMouseDown", 0.1f);
                    }
                }
            }
        }
    }

    void fillLevelStructList()
    {
        List<GameObject> gridPoints = CreateMenuManager.instance.gridPoint;

        for (int i = 0; i < gridPoints.Count; i++)
        {
            Level levelTmp;

            levelTmp = new Level();
            levelTmp.transform = gridPoints[i].transform;
            levelTmp.gameObject = gridPoints[i];
            // Bounds are read once here, so a grid point moved afterwards is still tested against
            // its start-time bounds.
            levelTmp.bounds = gridPoints[i].GetComponent<SpriteRenderer>().bounds;
            levelTmp.isSelected = false;
            levelTmp.script = gridPoints[i].GetComponent<LevelElement>();
            levelTmp.structManuallySet = true;

            levels.Add(levelTmp);
        }
    }

    /// <summary>
    /// Returns the first match in list order.
    /// </summary>
    Level FindObjectClickedOn(Vector3 mousePos)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            Level level = levels[i];

            if (level.bounds.Contains(mousePos))
            {
                return levels[i];
            }

        }

        return new Level()
        {
            structManuallySet = false,
        };
    }
}
