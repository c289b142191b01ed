using UnityEngine.InputSystem;

/// <summary>
/// Stands for the class that the Input System generates from the project's input actions: the
/// "Player" action map, switched on and off together.
/// </summary>
public class Controls
{
    public InputActionMap Player { get; } = new InputActionMap("Player");

    public void Enable()
    {
        Player.Enable();
    }

    public void Disable()
    {
        Player.Disable();
    }
}
