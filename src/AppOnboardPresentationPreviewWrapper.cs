/*
 * Serializable holder whose one field carries an array of presentation previews.
 */
using UnityEngine;

[System.Serializable]
public class AppOnboardPresentationPreviewWrapper
{
    public AppOnboardPresentationPreview[] presentationList;
}
