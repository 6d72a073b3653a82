/*
 * Shows a translated error with every "%d" replaced by the given number, e.g. "%d max" with 20
 * reads "20 max".
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class warningPanelError : MonoBehaviour
{

    //Editor
    [SerializeField]
    private Text errorTxt;

    public void SetTxt(string pError, int nbChar)
    {
        errorTxt.text = I2.Loc.LocalizationManager.GetTermTranslation(pError).Replace("%d", nbChar.ToString());
    }



}
