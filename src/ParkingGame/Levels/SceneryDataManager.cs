/*
 * Loads scenery layouts from binary resources and instantiates their elements in the scene.
 * LoadScenery clears every existing NestedLevelElement, then loads each element type's prefab once
 * per call. It clones one instance for each serialized element and tracks the clones in
 * currentLevelElements. SceneryLoadingStarted and SceneryLoadingFinished bracket the whole
 * rebuild. The single shared instance is created on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ParkingGame.Levels
{
    public class SceneryDataManager : DataManagement.BinaryResourcesDataManager
    {
        public static readonly string elementsResourcePath = "Prefabs/Common/";
        public static readonly string sceneriesResourceFolder = "Sceneries";

        public event Action SceneryLoadingStarted;
        public event Action SceneryLoadingFinished;

        private static SceneryDataManager instance;
        public static SceneryDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // Created with new rather than found in the scene, so the manager exists
                    // independently of any scene object.
                    instance = new SceneryDataManager();
                }
                return instance;
            }
        }

        #region PRIVATE
        private Dictionary<string, NestedLevelElement> elementPrefabs = new Dictionary<string, NestedLevelElement>();
        private List<NestedLevelElement> currentLevelElements = new List<NestedLevelElement>();
        #endregion //END PRIVATE

        /// <summary>
        /// Loads scenery data from disk
        /// </summary>
        /// <param name="sceneryName"></param>
        public ScenerySettings LoadScenery(string sceneryName)
        {
            Debug.Log("Loading Scenery " + sceneryName);
            return LoadScenery(GetSceneryData(sceneryName));
        }

        public ScenerySettings LoadScenery(SceneryData sceneryData)
        {
            if (sceneryData == null)
            {
                // A null scenery returns null without firing either loading event or clearing the
                // scene.
                return null;
            }

            OnSceneryLoadingStarted();

            ClearElements();
            int numberOfElements = 0;

            foreach (var pair in sceneryData.Elements)
            {
                NestedLevelElement currentElementInstance;
				// Prefabs are cached per element path for this load only. A missing prefab is
				// cached as null, so the dictionary lookup succeeds and Resources.Load is not
				// retried within the same load.
				if(!elementPrefabs.TryGetValue(pair.Key, out currentElementInstance))
                {
                    var newInstance = CreateElementInstance(pair.Key);
                    elementPrefabs[pair.Key] = newInstance;
                    currentElementInstance = newInstance;
                }
                if (currentElementInstance != null)
                {
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        numberOfElements++;
                        // One clone is created per serialized entry of this type; pair.Value holds
                        // the data for every placement.
                        LoadSceneryElement(pair.Value[i], currentElementInstance, pair.Key);
                    }
                }
                else
                {
                    Debug.LogWarning("Element type from scenery data does not exist: " + pair.Key);
                }
            }
            // Clearing the cache means the next LoadScenery loads every prefab again from
            // Resources.
            elementPrefabs.Clear();

            OnSceneryLoadingFinished();

            return sceneryData.Settings;
        }

        public NestedLevelElement LoadSceneryElement(LevelElementSerializable element, NestedLevelElement elementPrefab, string elementPath)
        {
            // The clone receives its serialized data, the prefab's name (without Unity's clone
            // suffix) and its resource path, which is the key under which it is stored.
            NestedLevelElement nestedLevelClone = UnityEngine.Object.Instantiate(elementPrefab);

            nestedLevelClone.ElementSerializable = element;
            nestedLevelClone.name = elementPrefab.name;
            nestedLevelClone.elementPath = elementPath;

            currentLevelElements.Add(nestedLevelClone);

            return nestedLevelClone;
        }

        public void ClearElements()
        {
            // Clears the tracking list first, then destroys every NestedLevelElement found in the
            // scene, including ones this manager did not create.
            currentLevelElements.Clear();

            NestedLevelElement[] existingElements = GetAllElements();
            foreach (NestedLevelElement element in existingElements)
            {
                if (element != null)
                {
                    // Destroyed immediately rather than at frame end, so the new scenery loaded
                    // right after does not overlap the old objects.
                    UnityEngine.Object.DestroyImmediate(element.gameObject);
                }
            }
        }

        public NestedLevelElement[] GetAllElements()
        {
            UnityEngine.Object[] elements = UnityEngine.GameObject.FindObjectsOfType(typeof(NestedLevelElement));

            return elements as NestedLevelElement[];
        }

        private NestedLevelElement CreateElementInstance(string elementPath)
        {
            // Paths are relative to elementsResourcePath, e.g. "Prefabs/Common/" + "Barrier".
            string path = elementsResourcePath + elementPath;
            var prefab = Resources.Load(path);
            if (prefab != null)
            {
                return (prefab as GameObject).GetComponent<NestedLevelElement>();
            }
            Debug.LogWarning("Scenery element not found");
            return null;
        }

        public SceneryData GetSceneryData(string sceneryName)
        {
            var data = LoadData<SceneryData>(sceneriesResourceFolder + "/" + sceneryName);

            // The loaded settings name is forced to match the requested scenery name.
            if (data.Settings.Name != sceneryName)
            {
                data.Settings.Name = sceneryName;
            }
            return data;

        }

        public void DestroySceneryElement(NestedLevelElement element)
        {
            currentLevelElements.Remove(element);
            // Destroy is deferred to the end of the frame, but the element leaves the tracking
            // list at once.
            UnityEngine.Object.Destroy(element.gameObject);
        }

        public string[] GetSceneryList()
        {
            // Loads every asset in the sceneries folder just to read their names.
            UnityEngine.Object[] sceneryAssets = Resources.LoadAll(sceneriesResourceFolder);
            return sceneryAssets.Select(x => x.name).ToArray();
        }

        private void OnSceneryLoadingStarted()
        {
            if (SceneryLoadingStarted != null)
            {
                SceneryLoadingStarted();
            }
        }

        private void OnSceneryLoadingFinished()
        {
            if (SceneryLoadingFinished != null)
            {
                SceneryLoadingFinished();
            }
        }
    }
}
