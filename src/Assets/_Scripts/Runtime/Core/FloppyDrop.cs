/*
 * A timed floppy. StartCountdown stores the cell, waits countdown seconds, then explodes that cell
 * and destroys itself, and ticking is true only while it waits. Cancel destroys the object, which
 * also stops the countdown.
 */
using System.Collections;
using UnityEngine;

public class FloppyDrop : MonoBehaviour
{
    public float countdown = 2f;

    [HideInInspector]
    public bool ticking;
    [HideInInspector]
    public Cell cell;

    public void StartCountdown(Cell cell)
    {
        this.cell = cell;
        ticking = true;
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        yield return new WaitForSeconds(countdown);
        ticking = false;
        cell.level.Explode(cell);
        Destroy(gameObject);
    }

    public void Cancel()
    {
        Destroy(gameObject);
    }
}
