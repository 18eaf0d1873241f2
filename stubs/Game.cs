// Stand-ins for the game's own classes, Cinemachine's virtual camera and EZSoftBone: only the members
// the mod and the host use, each doing what the game does with it.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T I { get; private set; }

    protected virtual void Awake() => I = (T)this;
}

public class NetworkSingleton<T> : MonoSingleton<T> where T : NetworkSingleton<T> { }

public enum LockState { Free, Menu, Music }

public class TaskManager : MonoSingleton<TaskManager>
{
    public LockState LockState;
    public bool IsWriting;

    /// <summary>The world ignores the player's input while a menu, music or the chat has it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsCancelInputs() => LockState != LockState.Free || IsWriting;
}

public class InputManager : MonoSingleton<InputManager>
{
    public bool EnterKeyDown { get; private set; }

    public bool EnterKeyUp { get; private set; }

    public bool IsMouseButton0Down { get; private set; }

    private void Update()
    {
        EnterKeyDown = Input.GetKeyDown(KeyCode.Return);
        EnterKeyUp = Input.GetKeyUp(KeyCode.Return);
        IsMouseButton0Down = Input.GetMouseButtonDown(0);
    }
}

public enum FishingState { None, Fishing }

public class FishingManager : MonoSingleton<FishingManager>
{
    public FishingState FishingState;
}

public class BasketBallManager : NetworkSingleton<BasketBallManager>
{
    public bool IsBallOnMyHand;
}

public enum MovementState { Stand, Walk, Jump }

public enum GroundState { OnMesh, InAir }

public class PlayerMovementController : MonoBehaviour
{
    public MovementState MovementState;
    public GroundState GroundState;
    public bool IsInWater, IsStair, IsAnimation;
}

public class PlayerFocusController : MonoBehaviour
{
    /// <summary>True while the player sits on something.</summary>
    public bool IsFocus;
}

public class TextChannelManager : NetworkSingleton<TextChannelManager>
{
    public PlayerMovementController MainMovementController;
    public PlayerFocusController MainFocusController;
}

public class MainSceneManager : MonoSingleton<MainSceneManager>
{
    public Transform PlayerFollower;
    public Cinemachine.CinemachineVirtualCamera PlayerVCamera;
}

/// <summary>On the camera's follower: keeps it on the player, while its rotation is the camera's.</summary>
public class FollowScript : MonoBehaviour
{
    public Transform Target;

    public void Update() => transform.position = Target.position;
}

public enum OutfitType { HAT, TAIL }

public class PlayerCustomizationController : MonoBehaviour
{
    public readonly Dictionary<OutfitType, SkinnedMeshRenderer> OutfitMeshRenderers = new Dictionary<OutfitType, SkinnedMeshRenderer>();
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        /// <summary>False makes the next camera update cut rather than blend from the last state.</summary>
        public bool PreviousStateIsValid { get; set; } = true;
    }
}

namespace EZhex1991.EZSoftBone
{
    public class EZSoftBone : MonoBehaviour
    {
        public int Resets;

        public void SetRestState() => Resets++;
    }
}
