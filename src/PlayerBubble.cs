/*
 * Controls the player's bubble size and decides when the player dies. While the player is alive,
 * each frame shrinks the bubble at a steady rate, kills the player below minSize or above maxSize
 * (spawning pop particles on overflow), and passes the material a 0-to-1 risk value above
 * warningSize. Touching layer 6 objects absorbs their area and adds points through InputManager,
 * while ReduceSize removes the area of a fired bubble. After death, Update runs a single cleanup
 * that disables movement and bounding and moves the parent far away.
 */
using Unity.VisualScripting;
using UnityEngine;

public class PlayerBubble : MonoBehaviour
{
    Material bubbleMaterial;

    public GameObject player1;

    /// <summary>
    /// Shrink rate per second. At 0.025, a bubble takes 20 seconds to go from a scale of 1 to 0.5.
    /// </summary>
    private float speed = 0.025f;
    [SerializeField]
    private float minSize = 0.5f;
    [SerializeField]
    private float maxSize = 3f;
    [SerializeField]
    private float warningSize = 2f;

    public bool isAlive = true;
    [SerializeField]
    private GameObject popParticles;
    [SerializeField]
    private Transform bubbleTransform;

    /// <summary>
    /// Set after the death cleanup so it runs only once.
    /// </summary>
    private bool Out;

    public AnimationController controlA;
    public int pointsScale= 10;
    private float points;
    // Start is called before the first frame update
    void Start()
    {
        bubbleTransform.localScale = Vector3.one;
        bubbleMaterial = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        if (isAlive)
        {
            float size = transform.localScale.x;

            if (size < minSize)
            {
                controlA.DeathAn();
                isAlive = false;
            }
            else if (transform.localScale.x > maxSize)
            {
                controlA.DeathAn();
                isAlive = false;
                GameObject explo = Instantiate(popParticles, transform.position, Quaternion.identity);
                var shape = explo.GetComponent<ParticleSystem>().shape;
                shape.radius = transform.localScale.x;
            }
            transform.localScale -= Vector3.one * speed * Time.deltaTime;

            if (size < warningSize)
            {
                bubbleMaterial.SetFloat("_Risk", 0);
            }
            else
            {
                // Risk rises linearly from warningSize to maxSize. With 2 and 3, a size of 2.5
                // gives 0.5 and a size of 3 gives 1.
                bubbleMaterial.SetFloat("_Risk", (size - warningSize) / (maxSize - warningSize));
            }
        }
        else
        {
            if (!Out)
            {
                transform.GetComponentInParent<MovementController>().ChangeActive(false);
                transform.GetComponentInParent<Bounding>().enabled = false;
                // The player is moved out of play instead of being destroyed.
                transform.parent.position = new Vector3(999f, 999f, 999f);
                Out = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        int indexMe = transform.GetComponentInParent<PlayerInfo>().GetIndex();
        if(collision.gameObject.layer == 6 && isAlive)
        {
            // Points come from the absorbed object's scale times pointsScale, so 0.4 × 10 gives 4.
            points = collision.transform.localScale.x * pointsScale;
            InputManager.instance.ChangePointsOnPlayer(indexMe, points);
        
            float bubbleArea = Mathf.PI*transform.localScale.x * transform.localScale.x;
            float gotArea = Mathf.PI*collision.transform.localScale.x * collision.transform.localScale.x;
            // The areas are added, so the radius follows the combined area. A radius of 1
            // absorbing 0.5 gives sqrt(1 + 0.25) ≈ 1.118. Pi cancels out.
            float newRadius = Mathf.Sqrt((bubbleArea + gotArea) / Mathf.PI);

            // Set the scale of the bubble based on the increased radius
            bubbleTransform.localScale = new Vector3(newRadius, newRadius, newRadius);
      
            collision.gameObject.SetActive(false);
        }
        // A collider on this bubble's layer pushes the player away from it with a force of 4 times
        // the current scale.
        if(collision.gameObject.layer == bubbleTransform.gameObject.layer)
        {
            Vector2 direction=collision.transform.position -transform.position;
            direction=direction.normalized;         
            GetComponentInParent<Rigidbody2D>().velocity+=-direction*4*transform.localScale.x;
            
        } 
        // Runs for every trigger contact, not only for absorptions.
        controlA.SetBubbleSize(transform.localScale.x);       
           
    }

    public void ReduceSize(GameObject bubble)
    {
        float size = transform.localScale.x;

        if(isAlive == true)
        {
            // Below minSize the player dies instead of shrinking further.
            if (size < minSize)
            {
                 isAlive = false;
                 controlA.DeathAn();                
            }
            if(isAlive== true)
            {
                float bubbleArea =Mathf.PI*transform.localScale.x * transform.localScale.x;
                float gotArea = Mathf.PI*bubble.transform.localScale.x * bubble.transform.localScale.x;
                // The Max with 0 gives a radius of 0 instead of the square root of a negative
                // number when the shot is larger than the player. A radius of 1 firing 0.6 gives
                // sqrt(1 - 0.36) = 0.8.
                float newRadius = Mathf.Sqrt(Mathf.Max(bubbleArea - gotArea, 0) / Mathf.PI);

                    // Set the scale of the bubble based on the reduced radius
                    bubbleTransform.localScale = new Vector3(newRadius, newRadius, newRadius);
                   controlA.SetBubbleSize(transform.localScale.x); 
            }
                   
        }
        
         
                   
    }



}
