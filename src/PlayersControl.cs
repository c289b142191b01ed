/*
 * Feeds Input System callbacks for one player into that player's MovementController. The On
 * handlers only store the latest move and aim vectors or trigger shots, and FixedUpdate hands the
 * stored vectors on at every physics step. Awake creates the Controls that OnEnable and OnDisable
 * switch on and off.
 */
using UnityEngine;
using UnityEngine.InputSystem;
public class PlayersControl : MonoBehaviour
{
    private PlayerInput playerInput;
    private GameObject player;

    Controls controls;
    MovementController playerControl;

    Vector2 movementInput;
    Vector2 aimInput = new Vector2(0f, 0f);

    private void Awake()
    {
        player = gameObject;
        controls = new Controls();
        playerInput = GetComponent<PlayerInput>();
        playerControl = player.GetComponent<MovementController>();
    }
    private void OnEnable()
    {
        controls.Enable();
    }
    private void OnDisable()
    {
        controls.Disable();
    }

    private void FixedUpdate()
    {
        playerControl.HandleMovement(movementInput);
        playerControl.HandleAim(aimInput);
    }

    
    public void OnMovement(InputAction.CallbackContext context)
    {
        playerControl.mouseAim = false;
        movementInput = context.ReadValue<Vector2>();
    }

    public void OnShoot(InputAction.CallbackContext context)
    {
        // A mouse press switches to mouse aiming and fires only on release (canceled), passing
        // true; other devices fire when the action is performed, passing false.
        if (context.control.device is Mouse)
        {
            playerControl.mouseAim = true;
            if (context.canceled)
            {
                playerControl.HandleShootKeyboard(true);
            }
        }
        else
        {
            if (context.performed)
                playerControl.HandleShootKeyboard(false);
        }
    }

    public void OnAim(InputAction.CallbackContext context)
    {
        aimInput = context.ReadValue<Vector2>();
    }

    public void OnSceneChange(InputAction.CallbackContext context)
    {

    }

}
