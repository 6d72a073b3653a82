/*
 * Fills a popup grid with one editable row per level object of a given brick type, so that each
 * row's input field shows and edits how many of that object the adventure authorizes. Init builds
 * the rows, and a short coroutine then relaxes the grid's layout constraint.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Renvevo.Level;

public class MissionEditorPanel : MonoBehaviour
{
    public Transform panel;
    public GameObject elem;
    
    // tout ce qui est en "TILE", "IA", etc...
    public void Init(BrickType type, MoveLimiter.ToggleType toggleType)
    {
        List<LevelObject> list = LevelManager.LevelObjectCur;
        int total = list.Count;

        for (int i = 0; i < total; ++i)
        {
            if (LevelManager.LevelObjectCur[i].type == type)
            {
                GameObject go = Instantiate(elem);
                MoveLimiter limiter = go.GetComponent<MoveLimiter>();
                InputField field = go.GetComponentInChildren<InputField>();

                go.transform.SetParent(panel);
                go.transform.localScale = Vector3.one;
                limiter.text.text = list[i].readableName;
                limiter.id = list[i].idBrickParent;
                limiter.type = toggleType;
                // Rows whose parent brick id has no entry in authorizedObjects keep the prefab's
                // default field text.
                if (Settings.levelData.adventure.authorizedObjects.ContainsKey(list[i].idBrickParent))
                {
                    field.text = Settings.levelData.adventure.authorizedObjects[list[i].idBrickParent].ToString();
                }

                // The lambda captures the limiter and field declared inside this loop iteration,
                // so each row's end-of-edit event updates only its own limiter.
                field.onEndEdit.AddListener(delegate
                {
                    limiter.ChangeBlockAuthorized(field);
                });
            }
        }

        StartCoroutine(ChangePanelConstraint());
    }

    System.Collections.IEnumerator ChangePanelConstraint()
    {
        yield return new WaitForSeconds(0.1f);
        panel.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.Flexible;
    }
}
