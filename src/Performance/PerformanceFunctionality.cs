/*
 * Six named values, NONE and UNDEFINED among them.
 */
namespace Performance {

  public enum PerformanceFunctionality {
    NONE,
    UNDEFINED,
    CAMERA_SETTINGS,
    QUALITY_SETTINGS,
    MIRRORS,
    TRAFFIC
  }
}
