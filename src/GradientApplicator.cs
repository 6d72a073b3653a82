/*
 * Every frame, in edit mode as well as play mode, writes three colors into each listed sprite's
 * material property block. It also writes that sprite's vertical extent, normalized between
 * GradientYStart and GradientYEnd, as _minY and _maxY.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GradientApplicator : MonoBehaviour {

	public Color baseColor;
    public Color GradientStartColor;
    public Color GradientEndColor;


    public float GradientYStart;
    public float GradientYEnd;

    public List<SpriteRenderer> Sprites;


    void Start()
    {
        ApplyGradientOnAllSprites();
    }


    void Update()
    {
        ApplyGradientOnAllSprites();
    }

    private void ApplyGradientOnAllSprites()
    {
        float yDistance = GradientYEnd - GradientYStart;

        foreach(SpriteRenderer renderer in Sprites)
        {
            MaterialPropertyBlock props = new MaterialPropertyBlock();
            // Reading the current block first keeps other properties already set on the renderer.
            renderer.GetPropertyBlock(props);
            props.SetColor("_Color", baseColor);
            props.SetColor("_startColor", GradientStartColor);
            props.SetColor("_endColor", GradientEndColor);

            // Maps world y to 0 at GradientYStart and 1 at GradientYEnd. E.g. start 0, end 10 and
            // bounds 2 to 4 give 0.2 and 0.4. Equal start and end make yDistance zero.
            float minY = (renderer.bounds.min.y - GradientYStart ) / yDistance;
            float maxY = (renderer.bounds.max.y - GradientYStart ) / yDistance;

            props.SetFloat("_minY", minY);
            props.SetFloat("_maxY", maxY);
            renderer.SetPropertyBlock(props);
        }
    }
}
