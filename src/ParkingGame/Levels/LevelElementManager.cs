/*
 * Keeps lists of level elements and nested scenery elements that callers register, and offers
 * scene-wide helpers for cleanup and level checking. These helpers destroy every level element,
 * find overlapping bounds among registered elements, and find element pairs at nearly the same
 * position.
 */
using System;
using System.Collections.Generic;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Levels
{
	public class LevelElementManager
	{
		#region Singleton
		private static LevelElementManager instance;
		public static LevelElementManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LevelElementManager();
				}

				return instance;
			}
		}

        #endregion

        public List<LevelElement> Elements
        {
            get
            {
                return elements;
            }
        }

        private List<LevelElement> elements;
        private List<NestedLevelElement> sceneryElements;

		private LevelElementManager()
		{
			elements = new List<LevelElement>();
            sceneryElements= new List<NestedLevelElement>();
        }

		public void RegisterClient(LevelElement element)
		{
			// Registering twice has no effect, and removing an element that is not in the list
			// does nothing.
			if (!elements.Contains(element))
			{
				elements.Add(element);
			}
		}

		public void RemoveClient(LevelElement element)
		{
			elements.Remove(element);
		}

        public void RegisterClient(NestedLevelElement element)
        {
            if (!sceneryElements.Contains(element))
            {
                sceneryElements.Add(element);
            }
        }

        public void RemoveClient(NestedLevelElement element)
        {
            sceneryElements.Remove(element);
        }

        public void ClearScenery()
        {
            foreach (var elem in sceneryElements)
            {
                GameObject.Destroy(elem.gameObject);
            }
        }

        public LevelElement[] GetAllElements()
        {
            return GameObject.FindObjectsOfType(typeof(LevelElement)) as LevelElement[];
        }

        public void ClearElements()
        {
            DestroyElements(elements);
        }

        private void DestroyElements(List<LevelElement> elements)
        {
            // Destroys every LevelElement found in the scene, registered or not, except
            // NestedLevelElement scenery. DestroyImmediate removes them at once, so a level loaded
            // right after does not see them. The passed list is then emptied.
            LevelElement[] allElements = GetAllElements();
            foreach(LevelElement element in allElements)
            {
                if(element != null && !(element is NestedLevelElement))
                {
                    GameObject.DestroyImmediate(element.gameObject);
                }
            }
            elements.Clear();
        }

        public List<GameObject[]> GetIntersections()
        {
            // Bounds are computed once per registered element, then every pair i<j is tested once,
            // so n elements give n(n-1)/2 tests; each overlapping pair is returned as two
            // GameObjects.
            var bounds = new Bounds[elements.Count];
            for (int i = 0; i < elements.Count; i++)
            {
                bounds[i] = Util.CalculateObjectBounds(elements[i].gameObject);
            }
            var intersecting = new List<GameObject[]>();
            for (int i = 0; i < bounds.Length; i++)
            {
                var cBounds = bounds[i];
                for (int j = i+1; j < bounds.Length; j++)
                {
                    if (cBounds.Intersects(bounds[j]))
                    {
                        intersecting.Add(new GameObject[] { elements[i].gameObject, elements[j].gameObject });
                    }
                }
            }
            return intersecting;
        }

        public Tuple<LevelElement, LevelElement>[] GetDuplicates()
        {
            var tuples = new List<Tuple<LevelElement,LevelElement>>();
            var elements = GetAllElements();
            for (int i = 0; i < elements.Length; i++)
            {
                for (int j = i+1; j < elements.Length; j++)
                {
                    // Elements count as duplicates when their stored TransformValue positions
                    // differ by less than 0.01 units, for example (1,0,2) and (1,0,2.005). The
                    // check covers all elements in the scene, not only registered ones.
                    if ((elements[i].TransformValue.Position - elements[j].TransformValue.Position).magnitude < 0.01f)
                    {
                        tuples.Add(new Tuple<LevelElement, LevelElement>( elements[i],elements[j]));
                    }
                }
            }

            return tuples.ToArray();
        }
    }

}
