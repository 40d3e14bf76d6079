using UnityEngine;

/// <summary>
/// Builds the walls of stone along both sides of the map, just outside its columns, down its whole
/// depth; they are scenery rebuilt on each start and never saved.
/// </summary>
public class AdminWallController : Singleton<AdminWallController>
{
    public GameObject wall;

    public AdminWallController()
    {
        Instance = this;
    }

    public void SpawnWalls()
    {
        for (int y = 0; y <= MapController.MAP_HEIGTH; y++)
        {
            Instantiate(wall, new Vector3(-1, -y), Quaternion.identity).SetActive(true);
            Instantiate(wall, new Vector3(MapController.MAP_WIDTH, -y), Quaternion.identity).SetActive(true);
        }
    }
}
