/*
 * Works like the Freeze pickup, but instead of stopping the other players it sets their movement
 * modifier to -1, which reverses their controls. After activeTime it restores the modifier to 1
 * and destroys itself.
 */
using UnityEngine;

public class Vodoo : PowerUpBase
{
    /// <summary>
    /// Stores the collector's index from the trigger so that DeActivateEffect can skip that player.
    /// </summary>
    public int index;
    private void Start()
    {
        timer = StartCoroutine(WaitToDespawn());
    }
    public override void ActivateEffect(int index)
    {
        StopCoroutine(timer);
        if (InputManager.instance.NumberOfPlayers() <= 1)
            Destroy(gameObject);
        for (int i = 0; i < InputManager.instance.NumberOfPlayers(); i++)
        {

            if (i != index)
            {
                // With -1, HandleMovement adds the input in reverse, so each push moves the player
                // the opposite way.
                InputManager.instance.GetPlayerObject(i).GetComponent<MovementController>().ChangeModifier(-1.0f);
                GetComponent<BoxCollider2D>().enabled = false;
                GetComponent<MeshRenderer>().enabled = false;
                Invoke("DeActivateEffect", activeTime);
            }


        }


    }
    public override void DeActivateEffect()
    {

        if (InputManager.instance.NumberOfPlayers() <= 1)
            Destroy(gameObject);
        for (int i = 0; i < InputManager.instance.NumberOfPlayers(); i++)
        {
            if (i != index)
            {
                InputManager.instance.GetPlayerObject(i).GetComponent<MovementController>().ChangeModifier(1.0f);
                // Destroy is deferred to the end of the frame, so the loop still restores every
                // other player.
                Destroy(gameObject);
            }

        }

    }

    protected void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            index = collision.gameObject.GetComponentInParent<PlayerInfo>().GetIndex();

            ActivateEffect(collision.gameObject.GetComponentInParent<PlayerInfo>().GetIndex());
        }

    }
}
