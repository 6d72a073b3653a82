using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coin or gem of loot that bobs over its spot (targetPos) until collected, then flies to the
/// counter it adds to and disappears.
/// </summary>
public class CurrencyFloatingComponent : MonoBehaviour
{
    public Sprite softCurrencySprite;
    public Sprite hardCurrencySprite;
    public float floatHeight = 0.15f;
    public float floatSpeed = 3f;
    public float flySpeed = 20f;
    /// <summary>
    /// Delay between two pieces of one collect, so they leave one after the other.
    /// </summary>
    public float collectInterval = 0.05f;

    [HideInInspector] public Vector3 targetPos;
    /// <summary>
    /// The level whose loot this is.
    /// </summary>
    [HideInInspector] public int levelID;

    bool isCollected;
    float phase;

    public void Init(bool isHard = false)
    {
        Sprite sprite = isHard ? hardCurrencySprite : softCurrencySprite;
        if (GetComponent<Image>() != null)
            GetComponent<Image>().sprite = sprite;
        else if (GetComponent<SpriteRenderer>() != null)
            GetComponent<SpriteRenderer>().sprite = sprite;
        phase = Random.Range(0f, 2f * Mathf.PI);
    }

    void Update()
    {
        if (!isCollected)
            transform.position = targetPos + Vector3.up * Mathf.Sin(Time.time * floatSpeed + phase) * floatHeight;
    }

    /// <summary>
    /// Sends coins to coinTarget and gems to gemTarget; each piece leaves allCoins or allGems when
    /// it arrives. gems, gemTarget and allGems may be null when only coins are collected.
    /// </summary>
    public static void CollectLootAnim(List<CurrencyFloatingComponent> coins, List<CurrencyFloatingComponent> gems, GameObject coinTarget, GameObject gemTarget, List<CurrencyFloatingComponent> allCoins, List<CurrencyFloatingComponent> allGems = null)
    {
        Collect(coins, coinTarget, allCoins);
        Collect(gems, gemTarget, allGems);
    }

    static void Collect(List<CurrencyFloatingComponent> pieces, GameObject target, List<CurrencyFloatingComponent> all)
    {
        if (pieces == null)
            return;
        for (int i = 0; i < pieces.Count; i++)
        {
            pieces[i].isCollected = true;
            pieces[i].StartCoroutine(pieces[i].FlyTo(target.transform, all, i * pieces[i].collectInterval));
        }
    }

    IEnumerator FlyTo(Transform target, List<CurrencyFloatingComponent> all, float delay)
    {
        yield return new WaitForSeconds(delay);
        while (transform.position != target.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, flySpeed * Time.deltaTime);
            yield return null;
        }
        if (all != null)
            all.Remove(this);
        Destroy(gameObject);
    }
}
