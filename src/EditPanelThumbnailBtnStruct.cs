using UnityEngine;

/// <summary>
/// Where one edit-panel button goes on PC and on mobile (EditPanelThumbnailBtnPlacer).
/// </summary>
[System.Serializable]
public struct EditPanelThumbnailBtnStruct
{
    public RectTransform btnRectTransform;
    public string name;
    public Vector3 positionPC;
    public Vector3 positionMOB;
    public Vector3 scalePC;
}
