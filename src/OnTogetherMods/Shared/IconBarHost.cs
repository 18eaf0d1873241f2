using UnityEngine;

namespace OnTogetherMods.Shared
{
    /// <summary>
    /// Lives on one of our own objects and draws whatever is on the bar at the bottom-right.
    /// </summary>
    internal sealed class IconBarHost : MonoBehaviour
    {
        /// <summary>
        /// Unity calls OnGUI once per GUI event, often several times in one frame.
        /// </summary>
        private void OnGUI()
        {
            IconBar.HostGUI(gameObject);
        }

        private void OnDestroy()
        {
            IconBar.HostDestroyed();
        }
    }
}
