using System.Collections;
using UnityEngine;

public abstract class PowerUpBase : MonoBehaviour
{
    public float maxLifeTime;
    public float minLifeTime;
    public float activeTime;

    protected Coroutine timer;
    public abstract void ActivateEffect(int index);
    public abstract void DeActivateEffect();
    protected IEnumerator WaitToDespawn()
    {
        // Wait for a random lifetime
        yield return new WaitForSeconds(Random.Range(maxLifeTime, minLifeTime));

        // Destroy the game object after the delay
        Destroy(gameObject);
    }
}
