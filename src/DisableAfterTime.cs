/*
 * Deactivates its GameObject once more than TimeToReset seconds pass after enabling;
 * ActivateGameObject re-enables it and restarts the count.
 */
using UnityEngine;

public class DisableAfterTime : MonoBehaviour
{
    /// <summary>
    /// Elapsed seconds; the inspector slider covers only 0 to 10.
    /// </summary>
    [SerializeField, Range(0, 10)] private float _resetTimer;
    public float TimeToReset = 10f;

    private void OnEnable()
    {
        _resetTimer = 0f;
    }

    private void Update()
    {
        if (enabled)
        {
            _resetTimer += Time.deltaTime;
        }

        if (_resetTimer > TimeToReset)
        {
            gameObject.SetActive(false);
        }
    }

    public void ActivateGameObject()
    {
        gameObject.SetActive(true);
        _resetTimer = 0f;
    }

}
