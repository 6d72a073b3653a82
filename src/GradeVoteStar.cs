/*
 * Previews a star rating on hover. OnMouseEnter fills the first index stars: empty ones get the
 * full sprite at 30% alpha and are remembered in wasEmpty. OnMouseExit turns the remembered stars
 * back to empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GradeVoteStar : MonoBehaviour {

    public Sprite emptyStarSprite;
    public Sprite fullStarSprite;
    public List<Image> img;
    private List<bool> wasEmpty; 

	void Start () {

        int count = img.Count;

        // One flag per image, sized to img when Start runs; the handlers index it alongside img.
        wasEmpty = new List<bool>();

        for (int i = 0; i < count; i++)
        {
            wasEmpty.Add(false); 
        }
	
	}

    /// <summary>
    /// index is a count, not a position: an index of 3 affects stars 0, 1 and 2.
    /// </summary>
    public void OnMouseEnter(int index)
    {
        for (int i = 0; i < index; i++)
        {
            if (img[i].sprite == emptyStarSprite)
            {
                img[i].sprite = fullStarSprite;
                img[i].color = new Color(1, 1, 1, 0.3f);
                wasEmpty[i] = true;
            }
            else
            {
                wasEmpty[i] = false;
                img[i].color = new Color(1, 1, 1, 1);
            }
        }
    }

    public void OnMouseExit(int index)
    {
        for (int i = 0; i < index; i++)
        {
            if (wasEmpty[i] == true)
            {
                wasEmpty[i] = false;
                img[i].sprite = emptyStarSprite;
            }
            img[i].color = new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Forgets every remembered star and restores full alpha, so a following exit leaves the
    /// previewed sprites as they are.
    /// </summary>
    public void StarsClicked()
    {
        int count = img.Count;

        for (int i = 0; i < count; i++)
        {
            wasEmpty[i] = false;
            img[i].color = new Color(1, 1, 1, 1);
        }
    }
}
