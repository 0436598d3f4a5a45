/*
 * Declares an empty MonoBehaviour, so it can be attached to GameObjects but adds no behaviour of
 * its own.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour
{
}
