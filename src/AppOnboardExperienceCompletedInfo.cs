/*
 * Serializable pair of flags recording how an onboarding experience ended.
 */
using System;

[Serializable]
public class AppOnboardExperienceCompletedInfo
{
    public bool reachedEnd;
    public bool visitedStore;
}
