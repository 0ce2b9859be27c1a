/*
 * Serializable object state holding one float, wasVisitedChangeTime.
 */
using System;
using UnityEngine;

[Serializable]
public class TrafficGroupTriggerState : IObjectState
{
    public float wasVisitedChangeTime;
}
