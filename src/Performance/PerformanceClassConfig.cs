/*
 * Parses text that assigns device types to performance classes, in the form
 * "Class=deviceA;deviceB|OtherClass=deviceC", with whitespace ignored. A '|' section becomes a
 * PerformanceClassRecord only when its class name is an exact member of DevicePerformanceClass and
 * it lists at least one device; other sections are dropped. For example, "Fast = a ; b" gives one
 * record for Fast with devices a and b.
 */
using System.Collections.Generic;

namespace Performance {

  public class PerformanceClassConfig {

    public PerformanceClassRecord[] performanceClassDefinition;

    private static char separatorMain = '|';
    private static char separatorTitle = '=';
    private static char separatorElements = ';';

    public static PerformanceClassConfig ParseFromString (string toParse) {
      if (toParse == null) {
        return null;
      }

      toParse = System.Text.RegularExpressions.Regex.Replace (toParse, @"\s+", string.Empty);
      string[] lines = toParse.Split (new char[] { separatorMain }, System.StringSplitOptions.RemoveEmptyEntries);

      if (lines.Length == 0) {
        return null;
      }
        
      List<PerformanceClassRecord> recordList = new List<PerformanceClassRecord> ();

      for (int i = 0; i < lines.Length; i++) {
        string[] titleAndValues = lines[i].Split (new char[] { separatorTitle }, System.StringSplitOptions.RemoveEmptyEntries);
        // Sections without a value are skipped, and anything after a second '=' is ignored.
        if (titleAndValues.Length <= 1) {
          continue;
        }
        PerformanceClassRecord currentRecord = new PerformanceClassRecord ();
        if (!System.Enum.IsDefined (typeof(DevicePerformanceClass), titleAndValues [0])) {
          continue;
        }
        currentRecord.performanceClass = (DevicePerformanceClass) System.Enum.Parse (typeof(DevicePerformanceClass), titleAndValues [0]);
        string[] elementsSplit = titleAndValues [1].Split (new char[] { separatorElements }, System.StringSplitOptions.RemoveEmptyEntries);
        if (elementsSplit.Length == 0) {
          continue;
        }
        List<string> devicesList = new List<string>(elementsSplit);
        currentRecord.deviceTypes = devicesList.ToArray ();
        recordList.Add (currentRecord);
      }

      if (recordList.Count > 0) {
        PerformanceClassConfig classConfig = new PerformanceClassConfig ();
        classConfig.performanceClassDefinition = recordList.ToArray ();
        return classConfig;
      }

      // Returns null, not an empty config, when no section is valid.
      return null;
    }

  }
}
