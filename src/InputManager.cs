/*
 * Keeps a single shared registry of joined players that lasts across scene loads. Awake subscribes
 * to PlayerInputManager's join event and becomes the instance unless one already exists.
 * PlayerJoined puts each new player at the spawn point for its index, keeps it across scenes,
 * stores its PlayerInfo, zeroes its points and turns its movement off. Other scripts then reach
 * players by list position through the point accessors, GetPlayerObject, RemoveAllPlayers and
 * ActivateAllPlayers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputManager : MonoBehaviour
{
    public Transform[] spawnPoints;
    private PlayerInputManager inputManager;
    public static InputManager instance;
    private List<PlayerInfo> players = new List<PlayerInfo>();
    
    private void Awake()
    {
        inputManager = GetComponent<PlayerInputManager>();
        // The handler is subscribed before the duplicate check; a duplicate is destroyed just
        // after, and OnDestroy removes its handler.
        inputManager.onPlayerJoined += PlayerJoined;
        // Check if an instance already exists and destroy this one if so
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Set this instance as the singleton instance
        instance = this;

        // Prevent this script from being destroyed when loading a new scene
        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(inputManager);
    }
    public void PlayerJoined(PlayerInput playerInput)
    {
        int playerIndex = playerInput.playerIndex; // Get the player's index
        Debug.Log("hola "+ playerIndex);
        if (playerIndex < spawnPoints.Length)
        {
            // Move the player to the spawn point based on their index
            playerInput.gameObject.transform.position = spawnPoints[playerIndex].position;
            Debug.Log($"Player {playerIndex} joined and assigned to spawn point {playerIndex}.");

            DontDestroyOnLoad(playerInput.gameObject);
            players.Add(playerInput.gameObject.GetComponent<PlayerInfo>());
            // Indexing by playerIndex assumes the list position equals the player index, which
            // holds while players join in index order from 0 and none leave the list in between.
            players[playerIndex].SetIndex(playerIndex);
            players[playerIndex].SetPoints(0);
            players[playerIndex].GetComponent<MovementController>().ChangeActive(false);
        }
        else
        {
            Debug.LogWarning("Too many players joined! No available spawn points.");
        }
    }

    private void OnDestroy()
    {
        // Unsubscribe from the event to avoid memory leaks
        if (inputManager != null)
        {
            inputManager.onPlayerJoined -= PlayerJoined;
        }
    }
    public void ChangePointsOnPlayer(int index, float points)
    {
        players[index].ChangePoints(points);
    }
    public float GetPointOnPlayer(int index)
    {
        // With an empty list this returns 0 for any index; with players present, an index outside
        // the list throws.
        if (players.Count > 0)
            return players[index].GetPoints();
        else
            return 0;
    }
    public void SetPoints(int index, int points)
    {
        players[index].SetPoints(points);
    }
    public int NumberOfPlayers()
    {
        return players.Count;
    }

    public GameObject GetPlayerObject(int index)
    {
        if (index < players.Count && index >=0)
            return players[index].gameObject;
        else
            return null;
    }
    public void RemoveAllPlayers()
    {
        if (players.Count > 0)
        {
            // Walking backward keeps the remaining indices valid while RemoveAt shrinks the list.
            for (int i = players.Count - 1; i >= 0; i--)
            {
                GameObject player = players[i].gameObject;
                players.RemoveAt(i);
                Destroy(player);
            }
        }
    }

    public void ActivateAllPlayers(bool active)
    {
        if (players.Count > 0)
            for (int i = players.Count - 1; i >=0; i--)
            {
                players[i].gameObject.GetComponent<MovementController>().ChangeActive(active);
            }
    }
}
