/*
 * Serializable tool settings that list the names of compressed textures. settingsAsset holds the
 * asset file name.
 */
using UnityEngine;

[System.Serializable]
public class ResourcesManagerSettings : ToolSettings
{
    static public readonly string settingsAsset = "ResourcesManagerSettings.asset";
    public string[] compressedTextures;
}
