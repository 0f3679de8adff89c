/*
 * Builds a WorldMap on first request and caches it until Shuffle clears it, so the next
 * GetWorldMap call makes a new map. Generation runs in a fixed order: a random seed, islands
 * placed from SpawnPointGenerator points, the tutorial island chosen and set as the player
 * position, then links from each island to its two nearest neighbours. The map and its islands are
 * created through the DI container so their injected fields are filled.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// Creates a <see cref="WorldMap"/> randomly.
/// </summary>
public class WorldMapGenerator : MonoBehaviour
{
	/// <summary>
	/// The resulting world map from this generator. Only generated when requested, not on startup.
	/// </summary>
	private WorldMap worldmap;

	[Inject] GlobalInfo globalInfo;
	[Inject] DiContainer diContainer;

	#region Initial generation settings
	[Header("General settings")]
	public int
		size = 256;
	public float
		margin = 0.05f;
	#endregion


	public WorldMap GetWorldMap()
	{
		// Generate world map if it doesn't exist
		if (this.worldmap == null)
		{
			this.worldmap = this.Generate();
		}

		return this.worldmap;
	}

	/// <summary>
	/// Shuffles the map.
	/// </summary>
	public void Shuffle()
	{
		// Only drops the cached map. Nothing is regenerated until GetWorldMap is next called.
		this.worldmap = null;
	}
	private WorldMap Generate()
	{
		// Create world map instance based on settings given to generator
		WorldMap wm = diContainer.Instantiate<WorldMap>();
		wm.size = this.size;
		// The seed is a whole number from 0 to 1,000,000, drawn from Unity's global random state.
		wm.seed = Mathf.RoundToInt(UnityEngine.Random.value * 1e6f);

		this.GenerateIslands(wm);
		// Links must come after island placement, because NearestIslands reads wm.islands.
		this.GenerateIslandLinks(wm);

		return wm;
	}

	private void GenerateIslands(WorldMap wm)
	{
		
		// The spawn generator works on a grid one eighth of the map size, so a size of 256 gives
		// 32.
		GetComponent<SpawnPointGenerator>().size = size / 8;
		var spawns = GetComponent<SpawnPointGenerator>().GetSpawns();

		foreach (var point in spawns)
		{
			Island i = diContainer.Instantiate<Island>();
			// Normalises a spawn point into [margin, 1 - margin]. With size 256 and margin 0.05,
			// the point (16,16) becomes 16/256*8 = 0.5, then 0.5*0.9 + 0.05 = 0.5, and (32,32)
			// becomes 1*0.9 + 0.05 = 0.95.
			i.Init(point /  wm.size * 8 * (1 - 2*margin) + margin *Vector2.one);
			// Each island draws its name independently from the comma-separated list, so two
			// islands can share a name.
			i.name = "Adelberga,Adelfrieda,Adelgund,Adelheid,Adelinde,Alrun,Almut,Alsuna,Alwina,Amalberga,Amalhilde,Amelinde,Arnfriede,Arnhild,Asbirg,Astrid,Baldegund,Baltrun,Bathilde,Bernhild,Berta,Bertrun,Berthild,Bilhildis,Brigitte,Blidhilde,Blitgard,Borghild,Bothilde,Brunhilde,Burghilde,Dagmar,Dagny,Daglind,Dankrun,Dietberga,Dietgund,Diethilde,Dietlind,Dietmute,Dietrun,Edburga,Edelgard,Edeltraud,Edigna,Edlinde,Eghilt,Eldrid,Elfgard,Elfleda,Elfriede,Elfrun,Elke,Erdmuthe,Erkhild,Erkengard,Erlfriede,Erlgard,Erltrud,Ermenhild,Ermlinde,Ernfriede,Erngart,Erntrud,Farhilde,Fehild,Ferun,Fladhild,Folkhilde,Frankhild,Frauke,Fredegard,Freya,Friedburg,Friedegund,Friederike,Friederun,Friedhilde,Friedlinde,Frodelinde,Frodegard,Fulberta,Gefion,Gelsa,Gerhild,Gerlinde,Gertrud,Gesa,Gisela,Giselberta,Giselheid,Gislinde,Gismara,Giseltraud,Godelind,Godberta,Godehild,Gudrun,Gudula,Gunborg,Gundberta,Gundlinde,Gunhild,Hadberta,Hadmut,Hagarun,Hallgard,Hedwig,Hede,Helgard,Heidrun,Heike,Heilrun,Heilswint,Heilwig,Helmburg,Helga,Helgard,Hella,Helmtraud,Herlinde,Hermintrud,Herrada,Herta,Hildburg,Hildegard,Hildegund,Hildrun,Hiltrud,Hilke,Hulda,Iduna,Ingeborg,Ingrid,Inghild,Ingrun,Irmela,Irmgard,Irmhild,Irmina,Irmlinde,Irmintrud,Isantrud,Klothilde,Kriemhild,Kunheide,Kunigunde,Kunna,Kunrada,Landerun,Lanthild,Liebgard,Lidwina,Lindbrun,Lindgard,Lioba,Luitberga,Luithilde,Lykke,Marada,Margard,Margund,Mathilde,Medegund,Meinhild,Merlinde,Mildburga,Mildred,Minnegard,Nanna,Northild,Nortrud,Nortrun,Norwiga,Notburga,Oda,Odarike,Ortlind,Ortrun,Ortrud,Osgard,Osrun,Ostara,Otberga,Othilde,Radegund,Ragnhild,Ragangardis,Ragelind,Raskild,Ratlind,Reimut,Reinswind,Richlind,Rigmor,Richardis,Rinelda,Rodegard,Rodehild,Romilda,Rosalinde,Rosamunde,Roswitha,Rotraud,Runhild,Salgard,Sarhild,Saskia,Saxhild,Schwanhilde,Siegberta,Siglinde,Sieghild,Sigrid,Signe,Sigrun,Silke,Sisgard,Siv,Solveigh,Stilla,Sunhild,Svea,Swanewit,Swidgard,Swingard,Tanka,Teuderun,Thorgard,Thora,Thrasolde,Thusnelda,Tilrun,Trudhild,Ulfhild,Ulrike,Ursula,Uta,Valborga,Volkhilde,Vrederun,Walburga,Waldegund,Waltraud,Waltrun,Wernhild,Wibke,Wigberta,Widogard,Wilarda,Wilburga,Wilfrieda,Wilgard,Wiltrud,Wintrud,Wisgard,Wolfhild,Wunna".CommaSplit().RandomOrDefault() + " island";
			wm.islands.Add(i);
		}

		// Sorting by -(x + y) picks the island with the largest x + y, so (0.9, 0.8) with a sum of
		// 1.7 beats (0.95, 0.2). First throws if no islands were spawned.
		wm.tutorialIsland = wm.islands.OrderBy(i => -i.position.y - i.position.x).First();

		wm.tutorialIsland.SetModifiers("TerrainGrassland,MapSizeTiny,SpawnSettlers,TerrainShapeFlat,ResourcesBasic,TutorialBasicColony");
		// The player starts on the tutorial island. WorldMap.Visible and the screen controller's
		// flag placement read this position.
		globalInfo.SetPlayerPosition(wm.tutorialIsland);
	}

	private void GenerateIslandLinks(WorldMap wm)
	{
		foreach (Island i in wm.islands)
		{
			// Every link is added in both directions, so an island can end up with more than two
			// links when it is among the two nearest of other islands.
			foreach (Island n in wm.NearestIslands(i).Take(2))
			{
				i.linkedIslands.SafeAdd(n);
				n.linkedIslands.SafeAdd(i);
			}
		}
	}
}
