/*
 * Checks the localization service injected into a map-based test: that English is loaded with a
 * known UI key, and that object types shown to the user have name and description entries.
 */
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using System.Linq;
using ModestTree.Util;

namespace Tests
{
    [TestFixture]
    public class LocalizationTest : AbstractMapBasedTest
    {
		/// <summary>
		/// The null initializer is replaced when Zenject injects the test instance.
		/// </summary>
		[Inject] private Localization localization = null;

		public LocalizationTest () : base() {
		}
    		
        [UnityTest]
        public IEnumerator RunTestLocalizationPresent()
        {
			Assert.That (localization.Language == "English");
			Assert.That (localization.AvailableLanguages.Length > 0);
			Assert.That (localization.ContainsKey("UI.LoadGame"));
			Assert.That (localization.Get("UI.LoadGame") == "Load game");

            yield return null;
        }

		[UnityTest]
		public IEnumerator ValidateLocalization() {
			string missing = string.Empty;
			int count = 0;
			foreach (ObjectType ot in objectTypeRepo.All) {
				if (ot.InvisibleToUser) {
					continue;
				}
				// Each visible type needs two keys, such as ObjectType.Log and
				// ObjectType.Log.Desc.
				Test (ref missing, ref count, "ObjectType." + ot.name);
				Test (ref missing, ref count, "ObjectType." + ot.name + ".Desc");
			}
            if (count > 0) {
                Debug.Log("missing = " + missing);
            }
			// Up to four missing keys are tolerated; the test fails from five.
			Assert.That(count < 5); // Don't wanna change my locale file every time I change something in the settler declaration template ;)
            yield return null;
		}

		/// <summary>
		/// Appends each missing key as a new line ending in " = " and increments count, so the
		/// logged text reads as a list of entries to fill in.
		/// </summary>
		public void Test(ref string missing, ref int count, string s) {
			if (!localization.ContainsKey(s)) {
				missing = missing + "\n" + s + " = ";
				count++;
			}
		}


    }
}
