using UnityEngine;

/// <summary>
/// UIHandler holds a reference to it; nothing calls a member, so it has none.
/// </summary>
public class CameraTransformController : MonoBehaviour
{
}
