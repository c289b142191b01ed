// A plain stand-in for Unity's Input System, not the package itself: joining players and handing
// their actions on as messages.
using System;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputDevice { }
    public class Mouse : InputDevice { }

    public class InputControl
    {
        public InputDevice device;
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;
            public bool performed { get; internal set; }
            public bool canceled { get; internal set; }
            public InputControl control { get; internal set; }
            public T ReadValue<T>() where T : struct => (T)value;
        }
    }

    public class InputActionMap
    {
        public readonly string name;
        public bool enabled { get; private set; }
        public InputActionMap(string name) => this.name = name;
        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
    }

    public class PlayerInput : MonoBehaviour
    {
        public int playerIndex { get; internal set; }
        public InputDevice device { get; internal set; }

        public static PlayerInput GetPlayerByIndex(int playerIndex) =>
            FindObjectsOfType<PlayerInput>().FirstOrDefault(p => p.playerIndex == playerIndex);

        // The action reaches the player's object as the message "On" + its name.
        public void Trigger(string action, object value, bool canceled = false) =>
            gameObject.SendMessage("On" + action, new InputAction.CallbackContext
            {
                value = value, performed = !canceled, canceled = canceled, control = new InputControl { device = device }
            });
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public event Action<PlayerInput> onPlayerJoined;
        bool joining = true;

        public void EnableJoining() => joining = true;
        public void DisableJoining() => joining = false;

        // A device pressed a button: while joining is open it becomes a player with the lowest free index.
        public void Join(InputDevice device)
        {
            if (!joining) return;
            var taken = FindObjectsOfType<PlayerInput>().Select(p => p.playerIndex).ToList();
            var player = Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation).GetComponent<PlayerInput>();
            player.playerIndex = Enumerable.Range(0, taken.Count + 1).First(i => !taken.Contains(i));
            player.device = device;
            onPlayerJoined?.Invoke(player);
        }
    }
}
