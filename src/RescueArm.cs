using UnityEngine;

/// <summary>
/// The arm that lifts a fallen character back onto the field. It is a part of the character and
/// stays hidden except during the lift.
/// </summary>
public class RescueArm : MonoBehaviour
{
    public void Rescue()
    {
        gameObject.SetActive(true);
    }

    public void Bye()
    {
        gameObject.SetActive(false);
    }
}
