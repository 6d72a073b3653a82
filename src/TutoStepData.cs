/*
 * One queued tutorial step: the bubbles to show, the object to highlight, and whether the next
 * queued step should start right away.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutoStepData
{
    private List<BubbleTuto> bubbleList;
    public List<BubbleTuto> BubbleList { get { return bubbleList; } set { bubbleList = value; } }
    public bool goNextStep;
    public GameObject highlightTarget;
}
