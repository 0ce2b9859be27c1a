/*
 * Decides which device performance class applies and which features to tune per class or device.
 * DevicePerformance is a lazily created singleton: InitPerformance fixes the class and identifier,
 * marks itself initialized and raises PerformanceInitialized, and SetPerformanceClass later
 * changes the class and raises PerformanceClassChanged. Per-feature rules are
 * DisabledFunctionalityParams, each parsed from text into class records and device records
 * carrying string key-value parameters. Lookups compare the current class with those records by
 * the enum's numeric order, or match the current device identifier exactly.
 */
namespace Performance {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class DevicePerformance {

			/// <summary>
			/// Feature rules keyed by functionality; when the map is unset or lacks a key, lookups
			/// return null and callers fall back to defaults.
			/// </summary>
			private Dictionary<PerformanceFunctionality, DisabledFunctionalityParams> remotePerformanceSettings;

			public DevicePerformanceClass PerformanceClass {
					get;
					private set;
			}

      public string DeviceIndentifier {
          get;
          private set;
      }

      public bool IsInitialized {
          get;
          private set;
      }

			//events
			#region Events
			public event Action PerformanceClassChanged;
			public event Action PerformanceInitialized;
			#endregion

			#region Singleton
			private static DevicePerformance instance;

			/// <summary>
			/// Created on first access, so every caller shares one object.
			/// </summary>
			public static DevicePerformance Instance {

					get {
							if (instance == null) {
									instance = new DevicePerformance ();
							}
							return instance;
					}
			}
			#endregion

			/******************************* Public methods ******************************/

			public void InitPerformance() {
        // The class is set before OnPerformanceInitialized, so handlers of PerformanceInitialized
        // can read PerformanceClass.
        EstablishPerformanceClass();
        OnPerformanceInitialized();
			}

			public bool ClassSlowerEqual (PerformanceFunctionality functionality, DevicePerformanceClass performanceClass) {
			    return ClassSlowerEqual (GetRemoteSettings (functionality), performanceClass);
			}

			/// <summary>
			/// With a rule for a known functionality, the comparison target can be replaced by the
			/// rule's first class record, or become None when classes are cleared; otherwise the
			/// given class is used.
			/// </summary>
			public bool ClassSlowerEqual (DisabledFunctionalityParams functionalityParams, DevicePerformanceClass performanceClass) {
					if (functionalityParams != null && functionalityParams.functionalityType != PerformanceFunctionality.UNDEFINED) {
							return ClassSlowerEqual (GetDefaultFunctionalityClass (functionalityParams, performanceClass));
					}
					return ClassSlowerEqual (performanceClass);
			}

			public bool ClassSlowerEqual (DevicePerformanceClass performanceClass) {
					// Compares enum values, so the result depends on the order in which
					// DevicePerformanceClass declares its members.
					return this.PerformanceClass <= performanceClass;
			}

			public bool ContainsCurrentDevice (DisabledFunctionalityParams functionalityParameters) {
					String deviceStringID = GetCurrentStringIdentifier ();
					// Identifiers are compared exactly and case-sensitively; a rule without device
					// records matches no device.
					return functionalityParameters.deviceParams != null && Array.Exists (functionalityParameters.deviceParams, x => x.deviceIdentifier.Equals (deviceStringID));
			}

			public bool IsOpenGL1() {
					return false;
			}

			private void EstablishPerformanceClass () {
          // Every device is placed in Fast and given the identifier "Undefined".
          PerformanceClass = DevicePerformanceClass.Fast;
          DeviceIndentifier = "Undefined";
			}

			public DisabledFunctionalityParams GetRemoteSettings (PerformanceFunctionality functionalityType) {
			    DisabledFunctionalityParams functionalityParameters;
			    if (remotePerformanceSettings != null && remotePerformanceSettings.TryGetValue (functionalityType, out functionalityParameters)) {
			        return functionalityParameters;
			    }
			    return null;
			}

			/// <summary>
			/// True only when a rule exists for the feature and lists the current device; class
			/// records are not consulted.
			/// </summary>
			public bool IsFunctionalityDisabledOnDevice (PerformanceFunctionality functionalityType) {
			    DisabledFunctionalityParams functionalityParameters = GetRemoteSettings (functionalityType);
			    if (functionalityParameters != null) {
			        return ContainsCurrentDevice (functionalityParameters);
			    }
			    return false;
			}

			private DevicePerformanceClass GetDefaultFunctionalityClass (PerformanceFunctionality functionalityType, DevicePerformanceClass defaultClass) {
				return GetDefaultFunctionalityClass (GetRemoteSettings (functionalityType), defaultClass);
			}

			/// <summary>
			/// ClassDefined with no class records means the rule said clear, which maps to None.
			/// Otherwise the first record's class is used if it is a declared member; that record
			/// is the lowest class once GetValueForCurrentClass has sorted the array. All other
			/// cases return the given default.
			/// </summary>
			private DevicePerformanceClass GetDefaultFunctionalityClass (DisabledFunctionalityParams functionalityParams, DevicePerformanceClass defaultClass) {
			    if (functionalityParams != null && functionalityParams.ClassDefined) {
			        if (functionalityParams.classParams == null || functionalityParams.classParams.Length == 0) {
			            return DevicePerformanceClass.None;
			        } else {
			            if (Enum.IsDefined (typeof(DevicePerformanceClass), (int) (functionalityParams.classParams [0].performanceClass))) {
			                return functionalityParams.classParams [0].performanceClass;
			            }
			        }
			    }
			    return defaultClass;
			}

			public DisabledClassParam GetValueForCurrentClass(PerformanceFunctionality functionalityType) {
				return GetValueForCurrentClass (GetRemoteSettings (functionalityType));
			}

			public DisabledClassParam GetValueForCurrentClass (DisabledFunctionalityParams functionalityParameters) {
			    if (functionalityParameters != null && functionalityParameters.classParams != null && functionalityParameters.classParams.Length > 0) {
			        // Sorts the rule's own array in place, so later reads of classParams,
			        // including the first-record lookup above, see ascending order.
			        Array.Sort (functionalityParameters.classParams, delegate(DisabledClassParam a, DisabledClassParam b) {
			            return a.performanceClass.CompareTo (b.performanceClass);
			        });

			        // Returns the lowest listed class at or above the current one. Example: listed
			        // values 1 and 3 with a current value of 2 give 2 <= 1 false, then 2 <= 3
			        // true, so the record for 3 is returned. A current class above every record
			        // yields null.
			        for (int i = 0; i < functionalityParameters.classParams.Length; i++) {
			            if (DevicePerformance.Instance.ClassSlowerEqual (functionalityParameters.classParams [i].performanceClass)) {
              			Debug.Log ("!!!!!!!!!!! RETURN FOR " + functionalityParameters.classParams[i].performanceClass + " CURRENT IS " + PerformanceClass);
			                return functionalityParameters.classParams [i];
			            }
			        }
			    }
			    return null;
			}

			public String GetCurrentStringIdentifier(){
          return Instance.DeviceIndentifier;
			}

			public void SetShaders() {
					SetShaders (false);
			}

			public void SetShaders (bool isForced) {

			}

			public void SetPerformanceClass (DevicePerformanceClass performanceClass) {
					// Does nothing when the class is unchanged, so listeners hear only real
					// changes.
					if (PerformanceClass != performanceClass) {
							PerformanceClass = performanceClass;
							Debug.LogWarning ("-----> Device Performace changed to: " + performanceClass);
							SetShaders ();
							OnPerformanceClassChanged ();
					}
			}

			private void OnPerformanceClassChanged () {
					if (PerformanceClassChanged != null) {
							PerformanceClassChanged ();
					}
			}

			private void OnPerformanceInitialized () {
          // Set before raising the event so handlers already see the instance as initialized.
          IsInitialized = true;
			    if (PerformanceInitialized != null) {
			       PerformanceInitialized ();
			    }
			}
	}

	[Serializable]
	public class DisabledClassParam {

			public DevicePerformanceClass performanceClass;
			public Dictionary<String, String> parameters;

			public DisabledClassParam() {
			}

			public DisabledClassParam(DevicePerformanceClass performanceClass, Dictionary<String, String> parameters) {
					this.performanceClass = performanceClass;
					this.parameters = parameters;
			}

	}

	[Serializable]
	public class DisabledFunctionalityParams {

	    private static char separatorMain = '|';
			private static char separatorTitle = '=';
			private static char separatorElements = ';';
			private static char separatorParams = '@';
			private static char separatorKeyVal = ':';

			private static String titleClasses = "classes";
			private static String titleDevices = "devices";
			private static String clearKeyword = "clear";

			/// <summary>
			/// Set when a section's value is the word clear. Such a section counts as defined even
			/// with no records, so a rule can override a default with nothing.
			/// </summary>
			private bool clearDeviceSettings = false;
			private bool clearClassSettings = false;

			public DisabledDeviceParam[] deviceParams = null;
			public DisabledClassParam[] classParams = null;
			public PerformanceFunctionality functionalityType;

			public bool DevicesDefined {
					get {
			    		return clearDeviceSettings || ( deviceParams != null && deviceParams.Length > 0);
					}
			}

			public bool ClassDefined {
					get {
			    		return clearClassSettings || ( classParams != null && classParams.Length > 0);
					}
			}

			/// <summary>
			/// Returns the first device record whose identifier equals the current one, or null.
			/// </summary>
			public DisabledDeviceParam GetParamsForCurrentDevice() {
					String deviceID = DevicePerformance.Instance.GetCurrentStringIdentifier();
			    if (deviceParams != null) {
			        return Array.Find(deviceParams, x => x.deviceIdentifier == deviceID);
			    }
			    return null;
			}

			public static DisabledFunctionalityParams ParseFromString (string toParse) {
			    
					if (toParse == null) {
							return null;
					}

			    // All whitespace is stripped first, so spaces inside names and values vanish as
			    // well.
			    toParse = System.Text.RegularExpressions.Regex.Replace (toParse, @"\s+", string.Empty);

			    DisabledFunctionalityParams functionalityParameters = null;
			    string[] parameters = toParse.Split (new char[] { separatorMain }, StringSplitOptions.RemoveEmptyEntries);

			    if (parameters.Length > 0) {

			        functionalityParameters = new DisabledFunctionalityParams ();

			        for (int i = 0; i < parameters.Length; i++) {

			            if (string.IsNullOrEmpty (parameters [i])) {
			                continue;
			            }

			            string[] titleAndParams = parameters[i].Split (new char[] { separatorTitle }, StringSplitOptions.RemoveEmptyEntries);

			            // A section with no value, such as "classes=", or with more than one '='
			            // is skipped.
			            if (titleAndParams.Length != 2) {
			                continue;
			            }

			            // Titles match case-sensitively and unknown titles are ignored; a repeated
			            // section overwrites the records parsed from the earlier one.
			            if (titleAndParams[0] == titleClasses) {
			                if (IsClearing(titleAndParams[1])) {
			                    functionalityParameters.clearClassSettings = true;
			                } else {
			                    // For the example above, "classes=Fast@lod:2" yields one record
			                    // for Fast with parameters {lod: 2}, and "devices=clear" sets
			                    // clearDeviceSettings.
			                    functionalityParameters.classParams = ParseClasses (titleAndParams[1]);
			                }
			            } else if (titleAndParams[0] == titleDevices) {
			                if (IsClearing(titleAndParams[1])) {
			                    functionalityParameters.clearDeviceSettings = true;
			                } else {
			                    functionalityParameters.deviceParams = ParseDevices (titleAndParams[1]);
			                }
			            }
			        }

			        //neobsahuje ziadne udaje - zahodit
			        if (!functionalityParameters.ClassDefined && !functionalityParameters.DevicesDefined) {
			            functionalityParameters = null;
			        }
			    }

			    return functionalityParameters;
			}

			private static bool IsClearing(string elements) {
			    // The clear keyword is matched without regard to case.
			    return string.Equals( elements, clearKeyword, StringComparison.OrdinalIgnoreCase);
			}

			private static DisabledClassParam[] ParseClasses (string toParse) {

			    string[] records = toParse.Split (new char[] { separatorElements }, StringSplitOptions.RemoveEmptyEntries);

			    List<DisabledClassParam> recordList = new List<DisabledClassParam> ();

			    for (int i = 0; i < records.Length; i++) {
			        string[] paramAndParams = records [i].Split (new char[] { separatorParams }, StringSplitOptions.RemoveEmptyEntries);

			        if (paramAndParams.Length == 0) {
			            continue;
			        }

			        DisabledClassParam currentRecord = new DisabledClassParam ();

			        // IsDefined on a string needs an exact, case-sensitive member name, so the
			        // case-insensitive Parse below only sees exact names; unknown or numeric names
			        // drop the record.
			        if (!Enum.IsDefined (typeof(DevicePerformanceClass), paramAndParams [0])) {
			            continue;
			        }

			        currentRecord.performanceClass = (DevicePerformanceClass)Enum.Parse (typeof(DevicePerformanceClass), paramAndParams [0], true);

			        if (paramAndParams.Length > 1) {
			            currentRecord.parameters = new Dictionary<String, String> ();
			            for (int j = 1; j < paramAndParams.Length; j++) {
			                string[] keyVal = paramAndParams [j].Split (new char[] { separatorKeyVal }, StringSplitOptions.RemoveEmptyEntries);
			                // Pairs without exactly one key and one value are dropped, and a
			                // repeated key keeps its last value.
			                if (keyVal.Length == 2) {
			                    currentRecord.parameters [keyVal [0]] = keyVal [1];
			                }
			            }
			        } else {
			            currentRecord.parameters = null;
			        }

			        recordList.Add (currentRecord);
			    }

			    // No valid record gives null, which leaves ClassDefined false unless clearing was
			    // requested.
			    if (recordList.Count > 0) {
			        return recordList.ToArray ();
			    }

			    return null;
			}

			private static DisabledDeviceParam[] ParseDevices (string toParse) {

			    string[] records = toParse.Split (new char[] { separatorElements }, StringSplitOptions.RemoveEmptyEntries);

			    List<DisabledDeviceParam> recordList = new List<DisabledDeviceParam> ();

			    for (int i = 0; i < records.Length; i++) {
			        string[] paramAndParams = records [i].Split (new char[] { separatorParams }, StringSplitOptions.RemoveEmptyEntries);

			        if (paramAndParams.Length == 0) {
			            continue;
			        }

			        DisabledDeviceParam currentRecord = new DisabledDeviceParam ();

			        // Device identifiers are kept as written, with no check against known devices.
			        currentRecord.deviceIdentifier = paramAndParams [0];

			        if (paramAndParams.Length > 1) {
			            currentRecord.parameters = new Dictionary<String, String> ();
			            for (int j = 1; j < paramAndParams.Length; j++) {
			                string[] keyVal = paramAndParams [j].Split (new char[] { separatorKeyVal }, StringSplitOptions.RemoveEmptyEntries);
			                if (keyVal.Length == 2) {
			                    currentRecord.parameters [keyVal [0]] = keyVal [1];
			                }
			            }
			        } else {
			            currentRecord.parameters = null;
			        }

			        recordList.Add (currentRecord);
			    }

			    if (recordList.Count > 0) {
			        return recordList.ToArray ();
			    }

			    return null;
			}
	}

	[Serializable]
	public class DisabledDeviceParam {

	    public string deviceIdentifier;
	    public Dictionary<String, String> parameters;

	    public DisabledDeviceParam() {
	    }

	    public DisabledDeviceParam(string deviceIdentifier, Dictionary<String, String> parameters) {
	        this.deviceIdentifier = deviceIdentifier;
	        this.parameters = parameters;
	    }

	    /// <summary>
	    /// Null when the record has no parameters or lacks the key.
	    /// </summary>
	    public string GetParam( string parameterName) {

	        string result = null;
	        if (parameters != null) {
	            parameters.TryGetValue (parameterName, out result);
	        }
	        return result;
	    }
	}

	/// <summary>
	/// Associates one performance class with the device type names that belong to it, as parsed by
	/// PerformanceClassConfig.
	/// </summary>
	public class PerformanceClassRecord {

	    public DevicePerformanceClass performanceClass;
	    public string[] deviceTypes;
	}
}
