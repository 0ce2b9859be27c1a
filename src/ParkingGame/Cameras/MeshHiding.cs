using System;

using UnityEngine;


namespace ParkingGame.Cameras
{
    /// <summary>
    /// Settings for hiding a mesh when the camera comes within MeshHideDistance of it.
    /// </summary>
    [Serializable]
    public class MeshHiding
    {
        public bool enableMeshHiding;       // Enable or Disables for plant mesh hide
        public GameObject meshObject;       // Object on which the renderer was atached
        public float MeshHideDistance = 0.5f;   //hiding mesh distance
        public bool hideAllChildMesh = true;    // Hides all mash childs
    }
}
