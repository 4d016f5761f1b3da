using UnityEngine;

namespace TALDEVIO
{
    /// <summary>
    /// Common base of the menu panels and their buttons.
    /// </summary>
    public class QGMonobehaviour : MonoBehaviour
    {
    }
}
