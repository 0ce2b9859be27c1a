/*
 * Makes a level obstacle respond to hits from the vehicle and charge a time penalty. It also
 * stores its object type in the element parameters dictionary and restores it from there, so the
 * type survives a save and load of the level element.
 */
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Levels
{
    public class Obstacle : LevelElement
    {
        public float collisionPenalty = 0.0f;
        public TriangleChecker.TypeOfObject myType;

        public virtual void ReactToCollision(Collision collision)
        {
        }

        /// <summary>
        /// A hit by the vehicle makes the obstacle react and costs collisionPenalty seconds.
        /// </summary>
        protected virtual void OnCollisionEnter(Collision collision)
        {
            // Only objects on the "Vehicle" layer count. ReactToCollision runs first, then
            // collisionPenalty is added through the game manager.
            if (collision.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
            {
                ReactToCollision(collision);
                GameManager.Instance.ApplyTimePenalty(collisionPenalty);
            }
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();
            if (elementParameters == null)
            {
                elementParameters = new Dictionary<object, object>();
            }
            elementParameters["myType"] = (int)myType;
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();
            if (elementParameters != null)
            {
                if (elementParameters.ContainsKey("myType"))
                {
                    // The type is stored as an int under "myType", so the saved value must unbox
                    // as int; if the key is absent the inspector value stays.
                    myType = (TriangleChecker.TypeOfObject)(int)elementParameters["myType"];
                }
            }
        }
    }
}
