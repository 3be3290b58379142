/*
 * An empty MonoBehaviour with no behaviour, so attaching it only marks a GameObject.
 */
using UnityEngine;

public class RotateContainer : MonoBehaviour {
}
