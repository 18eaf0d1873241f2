using UnityEngine;

namespace TeleportSpots
{
    /// <summary>
    /// A saved teleport target: where the player stood, which way they faced, and which way the camera looked.
    /// </summary>
    internal sealed class Spot
    {
        /// <summary>
        /// Cleaned and never empty wherever SpotStore or the spot command set it.
        /// </summary>
        public string Name;
        /// <summary>
        /// World position of the player's transform.
        /// </summary>
        public Vector3 Position;

        /// <summary>Which way the body was facing, in degrees around the vertical axis.</summary>
        public float Facing;

        /// <summary>Which way the camera was looking, in degrees, for restoring the view after a teleport.</summary>
        public float CameraYaw;
    }
}
