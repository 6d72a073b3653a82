/*
 * Deactivates its GameObject once duration seconds have passed since it was last enabled, so
 * enabling it again restarts the countdown.
 */
using UnityEngine;

public class GameObjectLifeTime : MonoBehaviour {
    public float duration;
    private float durationCur;

    void OnEnable()
    {
        Initialize();
        durationCur = duration;
    }

    void Update()
    {
        if (durationCur <= 0)
        {
            this.gameObject.SetActive(false);
        }
        durationCur -= Time.deltaTime;
    }

    void Initialize()
    {
        durationCur = 0f;
    }
}
