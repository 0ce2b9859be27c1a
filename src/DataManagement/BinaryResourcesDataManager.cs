/*
 * Provides binary serialization for the resource loader by passing both directions straight to
 * Serializer's Serialize and Deserialize.
 */
using UnityEngine;

namespace DataManagement
{
    public class BinaryResourcesDataManager : ResourcesDataManager
    {

        protected override byte[] Serialize<T>(T toSerialize)
        {
            return Serializer.Serialize(toSerialize);
        }

        protected override T Deserialize<T>(byte[] serializedData)
        {
            return Serializer.Deserialize<T>(serializedData);
        }
    }
}
