/*
 * Generic MonoBehaviour base constrained to a MonoBehaviour type, with no members.
 */
using UnityEngine;

public class EditModeBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
}
