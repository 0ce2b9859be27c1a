/*
 * Adds four ghost settings to a level element and moves them in and out of the element's shared
 * parameter dictionary under fixed string keys. The settings are a ghost asset name, a flag for
 * loading it from resources, a record flag and a start delay, and loading and saving mirror each
 * other key for key.
 */
using System.Collections.Generic;
using ParkingGame.Levels;

namespace CyroRex
{
    public class GhostLevelElement : LevelElement
    {
        public string ghostAssetToLoad;
        public bool loadGhostFileFromResources;
        public bool recordGhostData;
        public float delayStart;

        /// <summary>
        /// Each value is read with an unboxing cast, so it must be stored under exactly that key
        /// and type (string, bool, bool, float), as ElementParametersSaving writes them; a boxed
        /// double under "delayStart", for example, would fail the float cast.
        /// </summary>
        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            ghostAssetToLoad = (string)elementParameters["ghostAssetToLoad"];
            recordGhostData = (bool)elementParameters["recordGhostData"];
            loadGhostFileFromResources = (bool)elementParameters["loadGhostFileFromResources"];
            delayStart = (float)elementParameters["delayStart"];
        }

        /// <summary>
        /// The base runs first, and the dictionary is only created when still null, so entries the
        /// base has already written are kept and these four keys are added or overwritten beside
        /// them.
        /// </summary>
        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }

            elementParameters["ghostAssetToLoad"] = ghostAssetToLoad;
            elementParameters["recordGhostData"] = recordGhostData;
            elementParameters["loadGhostFileFromResources"] = loadGhostFileFromResources;
            elementParameters["delayStart"] = delayStart;
        }
    }
}
