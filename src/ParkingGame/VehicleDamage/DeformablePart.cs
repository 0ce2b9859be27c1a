using System;
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.VehicleDamage
{
    /// <summary>
    /// One damageable part of a car: its mesh, the bones that move it (none for a part whose
    /// vertices are moved), its hit points and how it reacts to damage.
    /// </summary>
    [Serializable]
    public class DeformablePart
    {
        public MeshFilter meshFilter;

        public List<Transform> bones = new List<Transform>();

        public float hitPoints = 100f;

        public bool critical;

        public bool deformable = true;

        public bool detachable;

        [HideInInspector]
        public float maxHitPoints;

        [HideInInspector]
        public int[] boneIds;

        [HideInInspector]
        public Vector3[] originalMeshData;

        [HideInInspector]
        public GameObject gameObject;
    }
}
