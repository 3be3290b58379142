/*
 * Moves a grid enemy one cell at a time. At each step it prefers the heading 90° counterclockwise,
 * then straight ahead, then clockwise, and reverses only when all three are closed. Each frame
 * Update either continues a rotation, commits a turn once the next cell is open, or moves the
 * transform toward cell (x, y), which EnterCell has already advanced to and occupied. Reaching
 * that cell centre releases trailing cells and plans the next step through NextStep.
 * CheckCollision runs after moving or rotating, but not on frames that commit or re-plan a turn.
 */
using UnityEngine;

public abstract class Enemy : Movable
{
    // 0 = right, 1 = down, 2 = left, 3 = up
    static int[][] dirs = new int[][] { new int[] { 1, 0 }, new int[] { 0, -1 }, new int[] { -1, 0 }, new int[] { 0, 1 } };
    /// <summary>
    /// Row d lists the candidate headings for heading d in order of preference. For example,
    /// heading 0 tries 3, then 0, then 1, and finally 2.
    /// </summary>
    static int[][] rotDir = new int[][] { new int[] { 3, 0, 1, 2 }, new int[] { 0, 1, 2, 3 }, new int[] { 1, 2, 3, 0 }, new int[] { 2, 3, 0, 1 } };

    int currentDir;
    int x;
    int y;
    /// <summary>
    /// angle is the heading being turned toward (targetDir × 90). currentAngle is the angle reached
    /// so far, and all movement in Update waits until the two are equal.
    /// </summary>
    float angle;
    float currentAngle;
    int targetDir;

    Transform transform;
    float speed;
    protected bool shouldRotate;

    public Enemy(LevelController level) : base(level)
    {
        explodeWhenHitByMovable = true;
        explodeWhenHitByExplosion = true;
    }

    public abstract void DidKilled();

    public override void Init()
    {
        x = occupiedCells[0].x;
        y = occupiedCells[0].y;
        transform = gameObject.transform;
        speed = level.player.speed;

        // Starts facing 270° with no rotation pending, then picks its first real heading from
        // there.
        targetDir = 3;
        CalcAngle();
        currentAngle = angle;

        currentDir = targetDir;
        targetDir = FindDirection(currentDir);
        CalcAngle();
        RotateTowards();
    }

    public void Update()
    {
        var target = level.GetAbsolutePosition(x, y);

        if (currentAngle == angle)
        {
            if (currentDir != targetDir)
            {
                // Turning
                if (TargetCanBeOccupied())
                {
                    currentDir = targetDir;
                    EnterCell();
                }
                else
                {
                    // Target is about to be occupied
                    targetDir = FindDirection(targetDir);
                    CalcAngle();
                    RotateTowards();
                }
                return;
            }
            else
            {
                // Moving
                var pos = transform.position;
                bool didMove = false;
                for (int i = 0; i < 2; i++)
                {
                    if (target[i] != pos[i])
                    {
                        didMove = true;
                        var sign = Mathf.Sign(target[i] - pos[i]);

                        // Each axis steps toward the target. A sign change after the step means
                        // the centre was passed during this frame.
                        pos[i] += sign * speed * Time.deltaTime;

                        var sign2 = Mathf.Sign(target[i] - pos[i]);
                        if (sign2 != sign)
                        {
                            AbandonOtherCells();
                            NextStep();

                            // VERY important fix
                            if (targetDir != currentDir)
                            {
                                pos[i] = target[i];
                            }
                        }
                    }
                }
                if (!didMove)
                {
                    NextStep();
                    RotateTowards();
                }
                transform.position = pos;
            }
        }
        else
        {
            // Rotating
            RotateTowards();
        }

        CheckCollision();
    }

    void RotateTowards()
    {
        // Rotation runs at 480° per second, so a 90° turn takes about 0.19 s. Without a rotating
        // model, only the internal angle advances, at double rate, so the enemy pauses about 0.09
        // s per turn.
        var step = Time.deltaTime * 480;

        if (shouldRotate)
        {
            currentAngle = Mathf.MoveTowardsAngle(currentAngle, angle, step);
            transform.localEulerAngles = new Vector3(currentAngle, -270, -90);
        }
        else
        {
            currentAngle = Mathf.MoveTowardsAngle(currentAngle, angle, step * 2);
        }
    }

    void NextStep()
    {
        // Going straight enters the next cell at once. A turn only sets the angle, and Update
        // enters the cell after the rotation ends.
        targetDir = FindDirection(currentDir);
        if (targetDir == currentDir)
        {
            EnterCell();
        }
        else
        {
            CalcAngle();
        }
    }

    void CalcAngle()
    {
        angle = targetDir * 90;
    }

    void EnterCell()
    {
        x += dirs[currentDir][0];
        y += dirs[currentDir][1];
        // x and y still advance into a cell holding the player placeholder, but that cell is not
        // claimed.
        if (!(level[x, y].movable is PlayerPlaceholder))
        {
            level[x, y].Occupy(this);
        }
    }

    bool TargetCanBeOccupied()
    {
        var nextX = x + dirs[targetDir][0];
        var nextY = y + dirs[targetDir][1];

        return CanBeOccupied(level[nextX, nextY]);
    }
    
    int FindDirection(int currentDir)
    {
        // Only the first three preferences are checked against the bounds and occupancy. The
        // fourth, reversing, is returned without any check.
        for (int i = 0; i < 3; i++)
        {
            var nextX = x + dirs[rotDir[currentDir][i]][0];
            var nextY = y + dirs[rotDir[currentDir][i]][1];
            if (nextX < 0 || nextY < 0 || nextX >= level.width || nextY >= level.height)
            {
                continue;
            }

            if (CanBeOccupied(level[nextX, nextY])) return rotDir[currentDir][i];
        }
        return rotDir[currentDir][3];
    }

    bool CanBeOccupied(Cell cell)
    {
        var canBeOccupied = cell.CanBeOccupied();
        var isPlayer = cell.movable == level.player.movable;
        // A cell also counts as open when it holds the player's movable and that movable is
        // stable, so enemies can walk into the player.
        return canBeOccupied || isPlayer && level.player.movable.IsStable();
    }

    void AbandonOtherCells()
    {
        var curr = level[x, y];

        var cells = occupiedCells.ToArray();
        for (int i = 0; i < cells.Length; i++)
        {
            var c = cells[i];
            if (c != curr && c.movable == this)
            {
                c.Abandon(this);
            }
        }
    }

    public void CheckCollision()
    {
        int px = level.player.x;
        int py = level.player.y;
        // A cheap 3×3 cell test runs first. The exact check then requires the two centres to be
        // less than one grid spacing apart.
        if (x - 1 <= px && x + 1 >= px && y - 1 <= py && y + 1 >= py)
        {
            var ppos = level.player.gameObject.transform.position;
            var dist = Vector2.Distance(new Vector2(transform.position.x, transform.position.y), new Vector2(ppos.x, ppos.y));
            if (dist < level.gridSpacing)
            {
                // Kill decides the outcome. Only when it returns true does the enemy explode its
                // own cell and destroy itself; the explosion produces gems for
                // IExplosionProduceGems enemies.
                var chainExplosion = this is IExplosionProduceGems;
                if (level.player.Kill(level[px, py], chainExplosion))
                {
                    level.Explode(level[x, y], chainExplosion);
                    Destroy();
                }
            }
        }
    }
}
