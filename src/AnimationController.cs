using UnityEngine;

/// <summary>
/// Drives the player's Animator: the throw and death triggers and the bubble's size.
/// </summary>
public class AnimationController : MonoBehaviour
{
    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void ThrowAnim()
    {
        animator.SetTrigger("Throw");
    }

    public void DeathAn()
    {
        animator.SetTrigger("Death");
    }

    public void SetBubbleSize(float size)
    {
        animator.SetFloat("BubbleSize", size);
    }
}
