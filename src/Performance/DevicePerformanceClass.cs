namespace Performance {

  /// <summary>
  /// Ordered from the slowest class to the fastest.
  /// </summary>
  public enum DevicePerformanceClass {
    None,
    Medium_Slow,
    Fast
  }
}
