using System.Collections.Generic;
using UnityEngine;

public class PowerUpSpawner : MonoBehaviour 
{
    public List<GameObject> powerUpPrefab = new List<GameObject>();
    public float spawnInterval = 5f;
    private Camera mainCamera;

    private void Start()
    {
        mainCamera = Camera.main;
        InvokeRepeating("SpawnPowerUp", 0f, spawnInterval);
    }

    private void SpawnPowerUp()
    {
        // Get the camera's view bounds
        Vector2 cameraMin = mainCamera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector2 cameraMax = mainCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

        // Generate a random position within the camera's view
        float randomX = Random.Range(cameraMin.x, cameraMax.x);
        float randomY = Random.Range(cameraMin.y, cameraMax.y);

        Vector2 spawnPosition = new Vector2(randomX, randomY);

        // Instantiate a random power-up prefab at the generated position
        int randomIndex = Random.Range(0, powerUpPrefab.Count);
        Instantiate(powerUpPrefab[randomIndex], spawnPosition, Quaternion.identity);
    }
    
}
