/*
 * Declares no members, so it adds nothing beyond MonoBehaviour itself.
 */
using UnityEngine;

public class BallMagazin : MonoBehaviour
{
}
