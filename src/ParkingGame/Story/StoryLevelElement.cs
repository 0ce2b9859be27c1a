using System;
using System.Collections.Generic;
using ParkingGame.Levels;

namespace ParkingGame.Story
{
    /// <summary>
    /// Level element that carries the level's story: the lines said when the level starts, when it
    /// is finished and when it is failed. The lines are saved with the level.
    /// </summary>
    public class StoryLevelElement : LevelElement
    {
        [Serializable]
        public class LineData
        {
            public string[] lines;
        }

        public LineData startLines = new LineData();
        public LineData endLines = new LineData();
        public LineData failedLines = new LineData();

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }
            elementParameters["startLines"] = startLines.lines;
            elementParameters["endLines"] = endLines.lines;
            elementParameters["failedLines"] = failedLines.lines;
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            startLines.lines = GetLines("startLines");
            endLines.lines = GetLines("endLines");
            failedLines.lines = GetLines("failedLines");
        }

        private string[] GetLines(string key)
        {
            object lines;
            if (elementParameters.TryGetValue(key, out lines))
            {
                return lines as string[];
            }
            return null;
        }
    }
}
