using UnityEngine;

/// <summary>
/// Keeps its object inside the main camera's view.
/// </summary>
public class Bounding : MonoBehaviour
{
    void Update()
    {
        Vector3 min = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 max = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        Vector3 position = transform.position;
        position.x = Mathf.Clamp(position.x, min.x, max.x);
        position.y = Mathf.Clamp(position.y, min.y, max.y);
        transform.position = position;
    }
}
