/*
 * Shared game state: static fields read and written by GameManager, Player and Obstacle, plus a
 * lazily created singleton that buffers points from eaten obstacles until GameManager drains them
 * each frame.
 */
using System.Collections.Generic;

public class GameState
{		
    public static int Stage = 0;
    public static int Level = 0;
    public static int ClearCount;
    public static int PlayCount;
    public static float PlayerScale;
    public static float SphereY;
    public static bool IsFalledSato;

    public static bool IsLastStage
    {
        get
        {
            // True only when both indexes sit at their last value, one below each maximum.
            return Level == GameDefines.MaxLevel - 1 && Stage == GameDefines.MaxStage - 1;
        }
    }

    List<int> mPointList = new List<int>();
    static GameState mInstance = null;

    public static GameState Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameState();
            }
            return mInstance;
        }

    }

    public void AddPoint(int point)
    {
        mPointList.Add(point);
    }

    public int[] GetAllPoints()
    {
        return mPointList.ToArray();
    }

    public void ClearPoints()
    {
        mPointList.Clear();
    }
}
