/*
 * One background piece of a layer: InitLimitAndSorting measures how far its bounds reach from its
 * pivot, applies the layer's sorting layer and order offsets to its renderers, and shifts it so
 * the requested edge sits on the parent's origin. InitExtreme then turns those distances into the
 * world-space minWorld and maxWorld used for camera checks, and ResetToPool zeroes its x when it
 * is pooled.
 */
using UnityEngine;

public class GraphicLayer : MonoBehaviour
{
	[HideInInspector]
	public Bounds limit;

	[HideInInspector]
	public Vector3 maxWorld;

	[HideInInspector]
	public Vector3 minWorld;

	[HideInInspector]
	public int idOrder = -1;

	public bool isSingleSprite;

	public int offsetSorting = 15;

	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("NoCollision");
	}

	public void InitLimitAndSorting(string layer, LayerManager.Positioning position)
	{
		limit = new Bounds();
		transform.localPosition = Vector3.zero;
		// The bounds are read while the local position is zero, so the distances below are
		// measured from the unshifted pivot.
		Bounds world = isSingleSprite ? GetComponent<SpriteRenderer>().bounds : GetComponent<Collider2D>().bounds;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
			{
				SpriteRenderer spriteRenderer = transform.GetChild(i).GetComponent<SpriteRenderer>();
				spriteRenderer.sortingLayerName = layer;
				// Orders are added to rather than set, so every call raises them again; with
				// offsetSorting 15 a child at index 2 gains 17, and that child's own children gain
				// the same.
				spriteRenderer.sortingOrder += offsetSorting + i;
			}
			if (transform.GetChild(i).GetComponent<ParticleSystem>() != null)
			{
				ParticleSystem ps = transform.GetChild(i).GetComponent<ParticleSystem>();
				ps.GetComponent<Renderer>().sortingLayerName = layer;
				ps.GetComponent<Renderer>().sortingOrder += offsetSorting + i;
			}
			for (int j = 0; j < transform.GetChild(i).childCount; j++)
			{
				if (transform.GetChild(i).GetChild(j).GetComponent<SpriteRenderer>() != null)
				{
					SpriteRenderer spriteRenderer = transform.GetChild(i).GetChild(j).GetComponent<SpriteRenderer>();
					spriteRenderer.sortingLayerName = layer;
					spriteRenderer.sortingOrder += offsetSorting + i;
				}
			}
		}
		if (GetComponent<SpriteRenderer>() != null)
		{
			GetComponent<SpriteRenderer>().sortingLayerName = layer;
			GetComponent<SpriteRenderer>().sortingOrder += offsetSorting * transform.GetSiblingIndex();
		}
		float minX = world.min.x - transform.position.x;
		float maxX = world.max.x - transform.position.x;
		float minY = world.min.y - transform.position.y;
		float maxY = world.max.y - transform.position.y;
		// limit holds distances, not coordinates: bounds from -3 to 5 around a pivot at x 0 give
		// limit.min.x 3 and limit.max.x 5.
		limit.SetMinMax(new Vector3(Mathf.Abs(minX), Mathf.Abs(minY), 0), new Vector3(Mathf.Abs(maxX), Mathf.Abs(maxY), 0));
		
		InitOffset(position);
	}

	/// <summary>
	/// CENTER matches no case and leaves the piece at the parent's origin.
	/// </summary>
	private void InitOffset(LayerManager.Positioning pos)
	{
		switch (pos)
		{
			case LayerManager.Positioning.TOP:
				transform.localPosition = new Vector3(0, -limit.max.y, 0);
				break;
			case LayerManager.Positioning.BOTTOM:
				transform.localPosition = new Vector3(0, limit.min.y, 0);
				break;
			case LayerManager.Positioning.RIGHT:
				transform.localPosition = new Vector3(-limit.max.x, 0, 0);
				break;
			case LayerManager.Positioning.LEFT:
				transform.localPosition = new Vector3(limit.min.x, 0, 0);
				break;
		}
	}

	public void InitExtreme()
	{
		minWorld = new Vector3(transform.position.x - limit.min.x, transform.position.y - limit.min.y, transform.position.z);
		maxWorld = new Vector3(transform.position.x + limit.max.x, transform.position.y + limit.max.y, transform.position.z);
	}

	public void ResetToPool()
	{
		transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
	}
}
