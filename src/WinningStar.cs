/*
 * Component with an empty Start method, so it adds no behavior of its own.
 */
using UnityEngine;

public class WinningStar : MonoBehaviour {
	void Start () {
	}
}
