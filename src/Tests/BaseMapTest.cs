/*
 * Validates the freshly built map: the tile grid is mapsize by mapsize, lookups outside it return
 * null, and every tile inside is grass with no items or objects.
 */
using System.Collections;
using ModestTree;
using UnityEngine.TestTools;

namespace Tests
{
    [System.Serializable]
    public class BaseMapTest : AbstractMapBasedTest
    {

        [UnityTest]
        public IEnumerator BasicValidation()
        {
            yield break;
        }

        [UnityTest]
        public IEnumerator ValidationOfTileManagerState()
        {
            // The grid is an array of columns, so both the outer length and the first column's
            // length must equal mapsize.
            Assert.That(tileManager.tiles.Length == mapsize);
            Assert.That(tileManager.tiles[0].col.Length == mapsize);
            yield break;
        }


        [UnityTest]
        public IEnumerator ValidationOfTileCreation()
        {
            // (20, 5) is expected past the far edge and (-5, 5) before the near edge, so both
            // lookups must give null.
            Assert.That(tileManager.Get(20, 5) == null);
            Assert.That(tileManager.Get(-5, 5) == null);

            for (int i = 0; i < mapsize; i++)
            {
                for (int j = 0; j < mapsize; j++)
                {
                    Tile t = tileManager.Get(i, j);
                    Assert.That(t != null);
                    Assert.That(t.type.name == "Floor_Grass");
                    Assert.That(t.itemsOnTile.Count == 0);
                    Assert.That(t.stuffOnTile.Count == 0);
                }
            }
            yield break;
        }
    }
}
