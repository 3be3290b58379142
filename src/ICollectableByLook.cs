/*
 * Contract pairing a collection coroutine, given a finish callback, with an eligibility check.
 */
using System;
using System.Collections;
using UnityEngine;

internal interface ICollectableByLook {
	IEnumerator CollectByLook(Action finish);
	bool CanCollectByLook();
}
