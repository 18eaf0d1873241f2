using Cinemachine;
using EZhex1991.EZSoftBone;
using UnityEngine;

namespace TeleportSpots
{
    /// <summary>
    /// The one place the mod touches the game, rather than its own files: the check for whether the
    /// player's in a state where a teleport would do them harm, capturing and carrying out a teleport.
    /// </summary>
    internal static class Game
    {
        /// <summary>
        /// <c>null</c> when it's safe to teleport; otherwise what has to happen first. Moving the player
        /// while they sit, play, fish, hold the ball or animate would leave them standing somewhere they
        /// shouldn't be.
        /// </summary>
        public static string WhyBusy(TextChannelManager channel)
        {
            // Without a channel, its movement controller or the task manager there's no player to
            // move.
            var move = (channel != null) ? channel.MainMovementController : null;
            var tasks = MonoSingleton<TaskManager>.I;
            if (move == null || tasks == null)
            {
                return "Join a world first";
            }
            var focus = channel.MainFocusController;
            if (focus != null && focus.IsFocus)
            {
                return "Stand up first";
            }
            // Music is tested before the general lock, so it gets its own message rather than the
            // menu one.
            if (tasks.LockState == LockState.Music)
            {
                return "Stop playing music first";
            }
            if (tasks.LockState != LockState.Free)
            {
                return "Close the open menu first";
            }
            if (tasks.IsWriting)
            {
                return "Close the chat first";
            }
            var fishing = MonoSingleton<FishingManager>.I;
            if (fishing != null && fishing.FishingState != FishingState.None)
            {
                return "Stop fishing first";
            }
            var ball = NetworkSingleton<BasketBallManager>.I;
            if (ball != null && ball.IsBallOnMyHand)
            {
                return "Let go of the ball first";
            }
            if (move.IsStair)
            {
                return "Get off the stairs first";
            }
            if (move.IsAnimation)
            {
                return "Wait for the animation to finish";
            }
            // Only standing or jumping passes, and only on the mesh or in water, so a jump in
            // midair still fails.
            if (((move.MovementState != MovementState.Stand) &&
                 (move.MovementState != MovementState.Jump)) ||
                ((move.GroundState != GroundState.OnMesh) &&
                 !move.IsInWater))
            {
                return "Land first";
            }
            return null;
        }

        /// <summary>
        /// Where the player is right now, and which way they're facing and looking, keeping <c>name</c>.
        /// </summary>
        public static Spot Capture(PlayerMovementController move, string name)
        {
            var t = move.transform;
            // With no follower the camera yaw falls back to the body's facing, so restoring the
            // view turns the camera to match the body.
            var camera = Follower();
            return new Spot
            {
                Name = name,
                Position = t.position,
                Facing = t.eulerAngles.y,
                CameraYaw = (camera != null) ? camera.eulerAngles.y : t.eulerAngles.y
            };
        }

        /// <summary>
        /// Puts the player at <c>spot</c>: straight onto the body's world position and rotation.
        /// </summary>
        public static void Teleport(PlayerMovementController move, Spot spot, bool restoreView)
        {
            // Only yaw is kept: after a teleport the body's pitch and roll are always zero.
            move.transform.SetPositionAndRotation(spot.Position, Quaternion.Euler(0f, spot.Facing, 0f));

            // Let the physics scene's copy of the body catch up with the transform right away.
            Physics.SyncTransforms();

            // The tail is a chain of soft bones under the player: put it back at rest so it doesn't swing from the jump.
            ResetTail(move);

            var camera = Follower();
            if (camera != null)
            {
                // Re-aim the camera first when asked, so a teleport back to a place looks where it was saved, then follow.
                if (restoreView)
                {
                    camera.rotation = Quaternion.Euler(0f, spot.CameraYaw, 0f);
                }
                // Recompute the follower onto the body right away.
                var script = camera.GetComponent<FollowScript>();
                if (script != null)
                {
                    script.Update();
                }
            }
            // And the virtual camera itself: drop its history of the old position so it doesn't blend across.
            MainSceneManager scene = MonoSingleton<MainSceneManager>.I;
            if ((scene != null) && (scene.PlayerVCamera != null))
            {
                scene.PlayerVCamera.PreviousStateIsValid = false;
            }
        }

        /// <summary>
        /// Returns quietly with no customization, no tail outfit, or a tail mesh with no parent.
        /// The spring is looked for on that parent, not on the mesh.
        /// </summary>
        private static void ResetTail(PlayerMovementController move)
        {
            var customization = move.GetComponent<PlayerCustomizationController>();
            if (customization == null ||
                !customization.OutfitMeshRenderers.TryGetValue(OutfitType.TAIL, out SkinnedMeshRenderer tail) ||
                (tail == null) || (tail.transform.parent == null))
            {
                return;
            }

            var spring = tail.transform.parent.GetComponent<EZSoftBone>();
            if (spring != null)
            {
                spring.SetRestState();
            }
        }

        /// <summary>
        /// Null when there's no MainSceneManager, and callers then skip the camera.
        /// </summary>
        private static Transform Follower()
        {
            var scene = MonoSingleton<MainSceneManager>.I;
            return (scene != null) ? scene.PlayerFollower : null;
        }
    }
}
