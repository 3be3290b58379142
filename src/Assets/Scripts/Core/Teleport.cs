/*
 * A port cell the player can step through. The constructor sorts flags into one-way (at most one
 * bit), cross (all four) or two-way, and takes the facing angle from the lowest set bit.
 * CanApplyMove accepts a move whose direction bit is set and whose far square is inside the grid
 * and free. PerformTeleport then animates the player there over the longest of three player
 * curves, hands the occupancy over and applies any gravity port.
 */
using System.Collections;
using UnityEngine;

public class Teleport : Cell
{
	// Directions it lets Murphy pass, a bit each: 1 right, 2 down, 4 left, 8 up
	public int flags;
	public bool oneWay, twoWay, cross;
	public float angle;
	public GravityPort gravityPort;

	public Teleport(int flags)
	{
		this.flags = flags;
		cross = flags == 15;
		// flags & (flags - 1) clears the lowest set bit, so it is 0 for one bit or none: 4 gives
		// one-way and 5 gives two-way.
		oneWay = (flags & (flags - 1)) == 0;
		twoWay = !oneWay && !cross;
		// E.g. flags 10 (down and up) give 90, and 8 alone gives 270.
		angle = (flags & 1) != 0 ? 0 : (flags & 2) != 0 ? 90 : (flags & 4) != 0 ? 180 : 270;
	}

	public bool CanApplyMove(int[] input)
	{
		// x is tested before y, and a zero move gives bit 0, which no flag matches.
		var bit = input[0] > 0 ? 1 : input[1] < 0 ? 2 : input[0] < 0 ? 4 : input[1] > 0 ? 8 : 0;
		if ((flags & bit) == 0)
			return false;
		var tx = x + input[0];
		var ty = y + input[1];
		// Passing false twice means a falling movable or a sliding base does not count as free
		// here.
		return tx >= 0 && ty >= 0 && tx < level.width && ty < level.height && level[tx, ty].CanBeOccupied(false, false);
	}

	public IEnumerator PerformTeleport(int[] input)
	{
		var player = level.player;
		int fromX = player.x, fromY = player.y;
		int toX = x + input[0], toY = y + input[1];
		var transform = player.transform;
		var start = level.GetAbsolutePosition(fromX, fromY);
		var end = level.GetAbsolutePosition(toX, toY);
		var scale = transform.localScale;
		var euler = transform.localEulerAngles;
		var duration = Mathf.Max(LastKeyTime(player.teleportMovingCurve), Mathf.Max(LastKeyTime(player.teleportScaleCurve), LastKeyTime(player.teleportRotationCurve)));

		player.disableMoving = true;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, end, player.teleportMovingCurve.Evaluate(t));
			transform.localScale = scale * player.teleportScaleCurve.Evaluate(t);
			transform.localEulerAngles = new Vector3(euler.x, euler.y, euler.z + player.teleportRotationCurve.Evaluate(t));
			yield return null;
		}
		// The loop can stop short of the curves' ends, so position, scale and rotation are set
		// exactly afterwards.
		transform.position = end;
		transform.localScale = scale;
		transform.localEulerAngles = euler;

		player.x = toX;
		player.y = toY;
		level[toX, toY].Occupy(player.movable);
		level[fromX, fromY].Abandon(player.movable);
		player.disableMoving = false;

		// A gravity port sets the player's gravity and the level's freeze flags, then lets every
		// movable check again whether it can fall.
		if (gravityPort != null)
		{
			player.gravity = gravityPort.gravity;
			level.freezeZonks = gravityPort.freezeZonks;
			level.freezeEnemies = gravityPort.freezeEnemies;
			level.SetActiveEnemies(!gravityPort.freezeEnemies);
			level.TryFallAllMovables();
		}
	}

	static float LastKeyTime(AnimationCurve curve)
	{
		return curve.keys[curve.keys.Length - 1].time;
	}
}
