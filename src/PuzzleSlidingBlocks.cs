using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sliding block puzzle: a block on a 10x10 maze slides in the chosen direction until a wall, the
/// edge or the exit stops it, and the puzzle is solved when it stops on the exit. Cells are
/// (x, y) with x the line, counting down, and y the column, counting right.
/// </summary>
public class PuzzleSlidingBlocks : Puzzle
{
    /// <summary>The ways the block can slide.</summary>
    public enum Directions
    {
        idle,
        Up,
        Right,
        Down,
        Left
    }

    public const int mazeSize = 10;

    [Header("Maze")]
    public int numberOfWalls = 20;
    /// <summary>
    /// Generation keeps the maze whose exit needs the most moves, and stops looking once one needs
    /// at least this many.
    /// </summary>
    public int minimumMoves = 4;

    [HideInInspector]
    public Vector2[] walls;
    [HideInInspector]
    public Vector2 targetPosition;
    [HideInInspector]
    public Vector2 currentPosition;
    [HideInInspector]
    public bool puzzleCompleted;

    private bool[,] wallCells = new bool[mazeSize, mazeSize];

    /// <summary>
    /// Builds walls, start and exit from the seed, the exit being where the block can stop after
    /// the most moves, then tells the FSM.
    /// </summary>
    public override void GenerateResult()
    {
        base.GenerateResult();
        puzzleCompleted = false;

        int bestMoves = -1;
        for (int attempt = 0; attempt < 50 && bestMoves < minimumMoves; attempt++)
        {
            bool[,] cells = new bool[mazeSize, mazeSize];
            List<Vector2> newWalls = new List<Vector2>();
            while (newWalls.Count < Mathf.Min(numberOfWalls, mazeSize * mazeSize - 2))
            {
                int x = Random.Range(0, mazeSize);
                int y = Random.Range(0, mazeSize);
                if (!cells[x, y])
                {
                    cells[x, y] = true;
                    newWalls.Add(new Vector2(x, y));
                }
            }
            Vector2 start;
            do
            {
                start = new Vector2(Random.Range(0, mazeSize), Random.Range(0, mazeSize));
            }
            while (cells[(int)start.x, (int)start.y]);

            // The exit is the stop farthest from the start; its route is measured again with the
            // block stopping on it.
            Vector2 farthest = Farthest(cells, start, -1, new Dictionary<int, int>());
            Dictionary<int, int> moves = new Dictionary<int, int>();
            Farthest(cells, start, Cell(farthest), moves);

            if (moves[Cell(farthest)] > bestMoves)
            {
                bestMoves = moves[Cell(farthest)];
                wallCells = cells;
                walls = newWalls.ToArray();
                currentPosition = start;
                targetPosition = farthest;
            }
        }
        Logger.Log("PuzzleSlidingBlocks - exit " + targetPosition + " from " + currentPosition + " in " + bestMoves + " moves", Logger.LogMessageType.Normal);

        PlayMakerFSM puzzleFSM = GetComponent<PlayMakerFSM>();
        if (puzzleFSM)
        {
            puzzleFSM.SendEvent("OnNewPuzzleResult");
        }
    }

    public int AvailablePositionsUp()
    {
        return AvailablePositions(Directions.Up);
    }

    public int AvailablePositionsRight()
    {
        return AvailablePositions(Directions.Right);
    }

    public int AvailablePositionsDown()
    {
        return AvailablePositions(Directions.Down);
    }

    public int AvailablePositionsLeft()
    {
        return AvailablePositions(Directions.Left);
    }

    public bool MoveUp()
    {
        return Move(Directions.Up);
    }

    public bool MoveRight()
    {
        return Move(Directions.Right);
    }

    public bool MoveDown()
    {
        return Move(Directions.Down);
    }

    public bool MoveLeft()
    {
        return Move(Directions.Left);
    }

    /// <summary>
    /// How many cells the block slides in that direction: none once the puzzle is solved.
    /// </summary>
    private int AvailablePositions(Directions direction)
    {
        if (puzzleCompleted)
        {
            return 0;
        }
        return FreeCells(wallCells, currentPosition, Step(direction), Cell(targetPosition));
    }

    /// <summary>
    /// Slides the block and returns whether it stopped on the exit; reaching it ends the puzzle.
    /// </summary>
    private bool Move(Directions direction)
    {
        if (puzzleCompleted)
        {
            return true;
        }
        currentPosition += Step(direction) * AvailablePositions(direction);
        if (Cell(currentPosition) == Cell(targetPosition))
        {
            puzzleCompleted = true;
            Logger.Log("PuzzleSlidingBlocks - exit reached", Logger.LogMessageType.Normal);
            EndPuzzle();
        }
        return puzzleCompleted;
    }

    /// <summary>
    /// Breadth-first search over the cells where the block can stop, the exit cell being one:
    /// fills moves with each stop's number of slides and returns the farthest stop.
    /// </summary>
    private static Vector2 Farthest(bool[,] cells, Vector2 start, int exitCell, Dictionary<int, int> moves)
    {
        moves[Cell(start)] = 0;
        Queue<Vector2> open = new Queue<Vector2>();
        open.Enqueue(start);
        Vector2 farthest = start;
        while (open.Count > 0)
        {
            Vector2 cell = open.Dequeue();
            for (int d = (int)Directions.Up; d <= (int)Directions.Left; d++)
            {
                Vector2 step = Step((Directions)d);
                Vector2 stop = cell + step * FreeCells(cells, cell, step, exitCell);
                if (!moves.ContainsKey(Cell(stop)))
                {
                    moves[Cell(stop)] = moves[Cell(cell)] + 1;
                    open.Enqueue(stop);
                    if (moves[Cell(stop)] > moves[Cell(farthest)])
                    {
                        farthest = stop;
                    }
                }
            }
        }
        return farthest;
    }

    private static Vector2 Step(Directions direction)
    {
        switch (direction)
        {
            case Directions.Up: return new Vector2(-1, 0);
            case Directions.Right: return new Vector2(0, 1);
            case Directions.Down: return new Vector2(1, 0);
            case Directions.Left: return new Vector2(0, -1);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Counts the free cells from the cell in the step's direction, up to a wall or the edge, and
    /// stopping on the exit.
    /// </summary>
    private static int FreeCells(bool[,] cells, Vector2 from, Vector2 step, int exitCell)
    {
        int count = 0;
        int x = (int)from.x + (int)step.x;
        int y = (int)from.y + (int)step.y;
        while ((step.x != 0 || step.y != 0) && x >= 0 && x < mazeSize && y >= 0 && y < mazeSize && !cells[x, y])
        {
            count++;
            if (x * mazeSize + y == exitCell)
            {
                break;
            }
            x += (int)step.x;
            y += (int)step.y;
        }
        return count;
    }

    private static int Cell(Vector2 position)
    {
        return Mathf.RoundToInt(position.x) * mazeSize + Mathf.RoundToInt(position.y);
    }
}
