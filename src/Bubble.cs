using UnityEngine;

/// <summary>
/// A fired bubble. Once it is disabled, as when a player absorbs it, it frees its place in the pool
/// of the player who shot it.
/// </summary>
public class Bubble : MonoBehaviour
{
    public GameObject spawnOrigin;

    private void OnDisable()
    {
        spawnOrigin.GetComponent<MovementController>().RemoveFromPool(gameObject);
    }
}
