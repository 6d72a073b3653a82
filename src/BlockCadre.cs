/*
 * Counts calls to AddChild, starting from zero when the component starts.
 */
using UnityEngine;

public class BlockCadre : MonoBehaviour
{
    public int nbChild;

    void Start()
    {
        nbChild = 0;
    }
    public void AddChild(Block.BlockType type)
    {
        nbChild++;
    }
}
