/*
 * When the scene starts, fetches the world map (generating it if needed), initialises the
 * background and fog of war, posts a welcome message naming the tutorial island and places the
 * player's flag. The map is fetched first because generation sets the player position that the
 * flag placement reads.
 */
using UnityEngine;
using Zenject;

public class WorldMapScreenController : MonoBehaviour
{
	[Inject] GlobalInfo globalInfo;
	[Inject] Signal.EventHappened eventHappened;

	void Start()
	{
		WorldMap worldmap = FindObjectOfType<WorldMapGenerator>().GetWorldMap();
		FindObjectOfType<MapBackgroundGenerator>().Initialise();
		FindObjectOfType<WMFogOfWarController>().Initialise();
		eventHappened.Fire(new MessageInfo() { text = "Welcome! We should head to " + worldmap.tutorialIsland.name + " to load up on supplies!", icon = "Help" });
		InitPlayerShipPrefab();
	}

	private void InitPlayerShipPrefab()
	{
		GameObject playerShip = Instantiate(Resources.Load("islands/FlagPrefab") as GameObject);
		playerShip.transform.SetParent(gameObject.transform);

		Island playerIsland = globalInfo.playerPosition;
		// The island's map is built only to read its size, which shifts the flag.
		var map = playerIsland.CreateMap();

		float scale2 = map.CI<MapSizeInfo>().Size / 64f;

		// Maps island coordinates to world space at -80 units per unit of position. For x = 0.5,
		// that gives 0.5*8*(-10) + 5 - 0.4 = -35.4. On z, scale2 = map size / 64, so a 64-size map
		// moves the flag a further 0.45 back.
		playerShip.transform.position = new Vector3(playerIsland.position.x * 8 * (-10) + 5 - 0.4f, 0.01f, playerIsland.position.y * 8 * (-10) + 5 - 0.2f - 0.45f * scale2 - 0.0875f);
		playerShip.transform.localScale = Vector3.one * 0.2f;
		playerShip.transform.localRotation = Quaternion.Euler(90f, 0, 0);
		playerShip.GetComponent<MeshRenderer>().material.color = new Color(0f, 0.5f, 0.5f);
	}
}
