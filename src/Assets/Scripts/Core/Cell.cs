/*
 * Models one square of the level grid: its terrain flags, its scene object and the movable
 * standing on it. Occupy and Abandon keep two links in step: the cell's movable field and that
 * movable's occupiedCells list. When an occupant leaves, nearby movables that can fall are asked
 * to move in. Digging and collecting by look clear ground in place, and EmptyFromInstance builds a
 * fresh empty cell and repoints the occupant's list entry to it.
 */
using EZCameraShake;
using System;
using System.Collections;
using UnityEngine;

public class Cell
{
	public int x, y;
	public LevelController level;
	public Movable movable;
	public GameObject gameObject;
	public bool isWall, isEmpty, isGround, isDestructible, hasLightning;
	public Gadget gadget;
	public WallKind wallKind;
	public bool setDelayOnFirstOccupy;

	public void Occupy(Movable m)
	{
		// The one standing here before no longer holds this cell (a pushed zonk becomes stable again)
		if (movable != null && movable != m)
			movable.occupiedCells.Remove(this);
		movable = m;
		// The check keeps the list free of duplicates when a movable occupies a cell it already
		// holds.
		if (!m.occupiedCells.Contains(this))
			m.occupiedCells.Add(this);
		// This is a one-shot flag: only the first movable to enter gets delayFirstFall, and then
		// the flag is cleared.
		if (setDelayOnFirstOccupy)
		{
			setDelayOnFirstOccupy = false;
			m.delayFirstFall = true;
		}
	}

	public void Abandon(Movable m)
	{
		m.occupiedCells.Remove(this);
		// The movable always drops the cell. The cell is emptied, and neighbours invited to fall,
		// only if it still points at m; a cell another movable has already taken keeps that
		// movable.
		if (movable != m)
			return;
		movable = null;
		LetFallIn();
	}

	void LetFallIn()
	{
		// The cell below is never tried: only movables above, diagonally above or beside can fall
		// into the freed cell.
		TryFallFrom(x, y + 1);
		TryFallFrom(x - 1, y + 1);
		TryFallFrom(x + 1, y + 1);
		TryFallFrom(x - 1, y);
		TryFallFrom(x + 1, y);
	}

	void TryFallFrom(int cx, int cy)
	{
		// Neighbours outside the grid are skipped, so border cells need no special case, and
		// movables that don't implement ICanFall are ignored.
		if (cx < 0 || cy < 0 || cx >= level.width || cy >= level.height)
			return;
		var m = level[cx, cy].movable;
		if (m is ICanFall)
			m.TryFall();
	}

	public bool CanBeOccupied(bool evenIfFalling = false, bool evenIfSlidingBase = true)
	{
		// A free cell must have no terrain. An occupant still allows entry when it is in the
		// level's falling set and evenIfFalling is set, or when this cell is the base it is
		// sliding off and evenIfSlidingBase is set, which is the default.
		if (!isEmpty)
			return false;
		if (movable == null)
			return true;
		if (evenIfFalling && level.fallingMovables.Contains(movable))
			return true;
		return evenIfSlidingBase && IsSlidingMovableBase();
	}

	public bool IsSlidingMovableBase()
	{
		return movable != null && movable.isSliding && movable.lastSlidingBaseCell == this;
	}

	public bool CanMovableSlide()
	{
		// Movables may slide only off destructible walls that carry no gadget.
		return isWall && isDestructible && gadget == Gadget.None;
	}

	public Vector3 GetAbsolutePosition()
	{
		return level.GetAbsolutePosition(x, y);
	}

	public void AlignToGrid()
	{
		var position = GetAbsolutePosition();
		// Either object may be missing or destroyed, so Unity's null checks guard each before it
		// is snapped to the grid position.
		if (gameObject)
			gameObject.transform.position = position;
		if (movable != null && movable.gameObject)
			movable.gameObject.transform.position = position;
	}

	public void Dig(int[] direction, float delay, bool byLook)
	{
		// Digging ground whose lightning is on fire kills the player and leaves the cell
		// untouched.
		if (hasLightning && gameObject)
		{
			var lightning = gameObject.GetComponent<LightingGround>();
			if (lightning && lightning.fire)
			{
				level.player.Kill(this);
				return;
			}
		}
		isGround = false;
		isEmpty = true;
		hasLightning = false;
		// The object goes after delay seconds, but the field is cleared now, so the cell drops its
		// link at once.
		if (gameObject)
			UnityEngine.Object.Destroy(gameObject, delay);
		gameObject = null;
		// Only a dig by look lets neighbours fall into the freed cell straight away.
		if (byLook)
			LetFallIn();
	}

	public bool CanCollectByLook()
	{
		var collectable = movable as ICollectableByLook;
		// A collectable occupant decides for itself; otherwise only ground can be taken by look.
		return collectable != null ? collectable.CanCollectByLook() : isGround;
	}

	public IEnumerator CollectByLook(Action finish)
	{
		var collectable = movable as ICollectableByLook;
		// The enumerator is returned but not started, so the caller must run it.
		return collectable != null ? collectable.CollectByLook(finish) : DigByLook(finish);
	}

	IEnumerator DigByLook(Action finish)
	{
		// The direction is cell minus player: e.g. player (3,5) and cell (4,5) give {1,0}. The
		// zero delay destroys the ground object without waiting.
		Dig(new int[] { x - level.player.x, y - level.player.y }, 0f, true);
		finish();
		yield break;
	}

	public void Shake(ShakeInstance shakeInstance)
	{
		// Movables with IHasParent shake their child object, and only while active in the
		// hierarchy; plain ground shakes its own child.
		if (movable is IHasParent)
		{
			if (movable.gameObject && movable.gameObject.activeInHierarchy)
				Utils.Shake(movable.GetChildGameObject(), shakeInstance);
		}
		else if (isGround && gameObject)
			Utils.Shake(gameObject.GetChild(), shakeInstance);
	}

	public void AdjustDynamicAudioPriority()
	{
		if (movable == null || !movable.gameObject)
			return;
		// The audio component lookup is cached per object and is repeated only when the movable's
		// gameObject has changed.
		if (movable.dynamicAudioPriorityGameObject != movable.gameObject)
		{
			movable.dynamicAudioPriorityGameObject = movable.gameObject;
			movable.dynamicAudioPriority = movable.gameObject.GetComponentInChildren<DynamicAudioPriority>();
		}
		if (movable.dynamicAudioPriority)
			movable.dynamicAudioPriority.SetDistance(Vector3.Distance(movable.gameObject.transform.position, level.player.transform.position));
	}

	public static Cell EmptyFromInstance(Cell old)
	{
		// Only position, level and occupant carry over: terrain flags, gadget, gameObject and the
		// delay flag take their defaults, and the cell is empty. The occupant's entry for old is
		// replaced in place, which keeps the list order.
		var cell = new Cell { x = old.x, y = old.y, level = old.level, isEmpty = true, movable = old.movable };
		if (cell.movable != null)
		{
			var index = cell.movable.occupiedCells.IndexOf(old);
			if (index >= 0)
				cell.movable.occupiedCells[index] = cell;
		}
		return cell;
	}
}
