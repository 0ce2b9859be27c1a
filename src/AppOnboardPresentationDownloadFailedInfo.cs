/*
 * Serializable data holder for a presentation download failure: its id, a permanence flag and a
 * message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class AppOnboardPresentationDownloadFailedInfo
{
    public uint presentationId;
    public bool errorIsPermanent;
    public string errorMessage;
}
