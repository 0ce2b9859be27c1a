/*
 * ScriptableObject base that gives subclasses a protected settings folder path fragment.
 */
using UnityEngine;

public class ToolSettings : ScriptableObject {

    protected static readonly string SETTINGS_FOLDER = "/Settings/";
}
