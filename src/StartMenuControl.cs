/*
 * Scrolls the start menu between panels and controls player joining. Each button method sets a
 * target offset from the current position only when no scroll is running. Update then moves the
 * menu toward the target and stops within 0.1 units, so clicks during a scroll are ignored.
 * Joining is off at start, turned on when moving 640 left, and turned off again with all players
 * removed when moving back. StartGame activates the players before loading Canvas_Scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartMenuControl : MonoBehaviour
{

    public Transform menu;
    public GameObject inputManager;

    private bool scrolling = false;
    private Vector3 targetPosition;


    public void ShowCredits()
    {
        if (!scrolling)
        {
            scrolling = true;
            targetPosition = menu.position+new Vector3(0, 480, 0);
        }
    }

    void Start()
    {
        inputManager.GetComponent<UnityEngine.InputSystem.PlayerInputManager>().DisableJoining();
    }

    // Update is called once per frame
    void Update()
    {
        if (scrolling)
        {
            // Smoothly move towards the target position
            menu.position = Vector3.Lerp(menu.transform.position, targetPosition, Time.deltaTime *2.8f);

            // Lerp never reaches the target exactly, so the scroll ends within a small distance.
            if (Vector3.Distance(menu.transform.position, targetPosition) <= 0.1)
            {
                scrolling = false;
            }
        }
    }

    public void StartScroll()
    {
        if (!scrolling)
        {
            scrolling = true;
            targetPosition = menu.position + new Vector3(-640, 0, 0);
            inputManager.GetComponent<UnityEngine.InputSystem.PlayerInputManager>().EnableJoining();

        }
    }
    public void Startback()
    {
        if (!scrolling)
        {
            scrolling = true;
            targetPosition = menu.position + new Vector3(640, 0, 0);
            inputManager.GetComponent<UnityEngine.InputSystem.PlayerInputManager>().DisableJoining();
            inputManager.GetComponent<InputManager>().RemoveAllPlayers();
            
        }
    }
    public void CreditsBack()
    {
        if (!scrolling)
        {
            scrolling = true;
            targetPosition = this.menu.position + new Vector3(0, -480, 0);
        }
    }
    public void StartGame()
    {
        inputManager.GetComponent<InputManager>().ActivateAllPlayers(true);
        SceneManager.LoadScene("Canvas_Scene");

    }
}
