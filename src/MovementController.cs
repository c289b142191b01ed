/*
 * Moves a player's Rigidbody2D from input vectors, places an aim pointer on a circle around the
 * player and fires bubble projectiles. Input arrives through HandleMovement, HandleAim and
 * HandleShootKeyboard, and Update drives mouse aiming every frame while mouseAim is set. The
 * active flag, switched by ChangeActive, gates each handler, so a frozen player cannot move, aim
 * or shoot. movementModifier scales the applied movement, and a negative value reverses it. Fired
 * bubbles are tracked in bubblePool, which is capped at bubbleLimit and emptied through
 * RemoveFromPool. Each shot pushes the player back and shrinks the PlayerBubble child by the
 * shot's area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MovementController : MonoBehaviour 
{
    public GameObject aimPointer;

    [SerializeField]
    private Rigidbody2D rigidBody;

    public bool mouseAim = true;

    private bool active = true;
    /// <summary>
    /// Multiplies movement in HandleMovement: 1 is normal and -1 makes input push the other way.
    /// </summary>
    private float movementModifier = 1.0f;

    [SerializeField]
    private float Maxspeed = 6.0f;

    [SerializeField]
    private float acceleration = 1f;

    [SerializeField]
    private float deceleration = 0.07f;

    [SerializeField]
    private float knockback = 0.5f;  

    [SerializeField]
    private int bubbleLimit =5;

    /// <summary>
    /// Bubbles this player has fired that are still counted. Shooting is refused once this list
    /// holds bubbleLimit entries.
    /// </summary>
    [SerializeField]
    private List<GameObject> bubblePool = new List<GameObject>();

    [SerializeField]
    private float fireSpeed = 5f;

    [SerializeField]
    private GameObject fireBubble;

    /// <summary>
    /// World position of the controller aim point, set by HandleAim and used as the spawn point for
    /// gamepad shots.
    /// </summary>
    private Vector2 aimCont;
    /// <summary>
    /// Raw stick vector from the last HandleAim call. Its length decides whether a gamepad shot
    /// fires.
    /// </summary>
    private Vector2 aimInput;
    public AnimationController controller;
    // Start is called before the first frame update
    void Start()
    {
        rigidBody=GetComponent<Rigidbody2D>();
    }
    void Update ()
    {
        if (mouseAim) { HandleMouseAim(); }
    }

    public void HandleMovement(Vector2 movement)
    {
        if (active)
        {
            movement *= acceleration;

            rigidBody.velocity += movement * movementModifier;

            // A step that pushes speed over Maxspeed is taken back. Example: with acceleration 1
            // and modifier 1, a velocity of (5.8,0) plus a movement of (0.5,0) gives 6.3, which is
            // over 6, so it returns to 5.8. Deceleration then brings it to 5.394. Speed already
            // above the cap from knockback is not cut by this check.
            if (Mathf.Abs(rigidBody.velocity.magnitude) > Maxspeed)
            {
                rigidBody.velocity -= movement * movementModifier;
            }

            if (Mathf.Abs(rigidBody.velocity.magnitude) != 0f)
            {
                rigidBody.velocity -= rigidBody.velocity * deceleration;
            }
        }
    }

    public void HandleShootKeyboard(bool keyboard)
    {
        if (active)
        {
            if (keyboard)
            {
                // Spawn offset is the scale of child 0 divided by 1.5, so a scale of 3 places the
                // bubble 2 units from the player's center.
                if (bubblePool.Count < bubbleLimit)
                {
                    controller.ThrowAnim();
                    Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    Vector2 playerPosition = transform.position;
                    Vector2 shootDirection = (mousePosition - playerPosition).normalized;

                    // Calculate the spawn position at the edge of the aim circle
                    Vector2 spawnPosition = playerPosition + shootDirection * (transform.GetChild(0).localScale.x / 1.5f);

                    // Instantiate the projectile at the calculated spawn position
                    GameObject spawnedBubble = Instantiate(fireBubble, spawnPosition, Quaternion.identity);
                    spawnedBubble.GetComponent<Rigidbody2D>().velocity = shootDirection * fireSpeed;  
                    // The shooter is pushed opposite to the shot by knockback.
                    rigidBody.velocity += -shootDirection*knockback;
                    bubblePool.Add(spawnedBubble);
                    // The bubble records which player fired it.
                    spawnedBubble.GetComponent<Bubble>().spawnOrigin= this.gameObject;
                    GetComponentInChildren<PlayerBubble>().ReduceSize(spawnedBubble);
                }
        
            }
            else
            {
                if (bubblePool.Count < bubbleLimit)
                {
                     controller.ThrowAnim();
                    // Dead zone: with the stick pushed 0.1 or less, aimCont sits close to the
                    // player and gives no usable direction, so no bubble is fired.
                    if (aimInput.magnitude > 0.1)
                    {
                        Vector2 playerPosition = transform.position;
                        Vector2 shootDirection = (aimCont - playerPosition).normalized;

                        // Calculate the spawn position at the edge of the aim circle
                        Vector2 spawnPosition = aimCont;

                        // Instantiate the projectile at the calculated spawn position
                        GameObject spawnedBubble = Instantiate(fireBubble, spawnPosition, Quaternion.identity);
                        spawnedBubble.GetComponent<Rigidbody2D>().velocity = shootDirection * fireSpeed;
                        rigidBody.velocity += -shootDirection * knockback;
                        bubblePool.Add(spawnedBubble);
                        spawnedBubble.GetComponent<Bubble>().spawnOrigin = this.gameObject;
                        GetComponentInChildren<PlayerBubble>().ReduceSize(spawnedBubble);
                    }
                    
                   
                }          
            }
           
        }
    }

    public void HandleAim(Vector2 aim)
    {
        if (active)
        {
            // Each stick axis is scaled by child 0's scale divided by 1.5. For example, aim (1,0)
            // with a scale of 3 puts the pointer 2 units to the right.
            Vector2 aimPosition = new Vector2(transform.position.x + aim.x * (transform.GetChild(0).localScale.x / 1.5f), transform.position.y + aim.y * (transform.GetChild(0).localScale.y / 1.5f));
            aimPointer.transform.position = aimPosition;
            Vector2 direction = aimPosition - (Vector2)transform.position;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            // Set the pointer's rotation
            aimPointer.transform.rotation = Quaternion.Euler(0f, 0f, angle - 90f);
            aimCont = aimPosition;
            aimInput = aim;
        }
        
    }

    public void HandleMouseAim()
    {
        if(active)
        {
            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 playerPosition = transform.position;
            Vector2 direction = (mousePosition - playerPosition);
            float distance = direction.magnitude;
            direction = direction.normalized;
            float maxDistance = transform.GetChild(0).localScale.x / 1.5f;
            // The pointer is clamped to the aim circle. With a scale of 3 the limit is 2, so a
            // mouse 5 units away puts the pointer at 2, while one 1 unit away leaves it at 1.
            float clampedDistance = Mathf.Min(distance, maxDistance);
            Vector2 clampedAimPosition = playerPosition + direction * clampedDistance;
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            aimPointer.transform.rotation = Quaternion.Euler(0f, 0f, angle - 90f);
            aimPointer.transform.position = clampedAimPosition;
        }
    }

    public void RemoveFromPool(GameObject bubble)
    {
        // Removing a bubble frees a shot slot under bubbleLimit. Null or unknown bubbles are
        // ignored.
        if (bubble != null&&bubblePool.Contains(bubble))
        {
            bubblePool.Remove(bubble);
        }
    }
    public void ChangeActive(bool state)
    {
        active = state;
    }
    public void ChangeModifier(float mod)
    {
        movementModifier = mod;
    }
}
