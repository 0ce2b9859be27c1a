/*
 * Provides XML serialization for the resource loader by passing both directions to Serializer's
 * XML methods.
 */
using UnityEngine;

namespace DataManagement
{
    public class XMLResourcesDataManager : ResourcesDataManager
    {

        protected override byte[] Serialize<T>(T toSerialize)
        {
            return Serializer.SerializeXML(toSerialize);
        }

        protected override T Deserialize<T>(byte[] serializedData)
        {
            return Serializer.DeserializeXML<T>(serializedData);
        }
    }
}
