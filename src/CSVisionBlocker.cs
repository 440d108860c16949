/*
 * An empty component with no data or behaviour beyond its presence.
 */
using UnityEngine;

namespace CapybaraServicePrototype
{
    public class CSVisionBlocker : MonoBehaviour
    {
    }
}
