using UnityEngine;

/// <summary>
/// Keeps the rigidbody asleep until a collision or force wakes it.
/// </summary>
public class WeaponCollision : MonoBehaviour
{
    void Awake()
    {
        rigidbody.Sleep(); //on start, sleep rigidbody so no unnecessary processing happens
    }
}
