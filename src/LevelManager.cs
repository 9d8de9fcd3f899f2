/*
 * Builds and tears down the playable stage and forwards per-frame updates to the scene's
 * obstacles. SetupStage destroys the previous stage, instantiates the city prefab turned by the
 * given yaw, rebakes the NavMesh and then recollects obstacles, which UpdateObstacles and
 * FinishObstacles drive. GameManager also calls setupObstacles on its own for the title screen.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class LevelManager
{
    GameObject mStageRootGO;
    GameObject mSatoRootGO;
    GameObject[] mSatoGOs;
    Obstacle[] mObstacles;
    int mClearTargetXp;
    /// <summary>
    /// Stage time limit in seconds; GameManager copies it into its countdown.
    /// </summary>
    float mLimitTime = 100;

    public int ClearTargetXp { get { return mClearTargetXp; } }
    public float LimitTime { get { return mLimitTime; } }

    public void Init(GameObject iStageRootGO, GameObject iSatoRootGO)
    {
        mStageRootGO = iStageRootGO;
        mSatoRootGO = iSatoRootGO;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same during each loop
    /// and every child is reached; deactivating first hides them at once.
    /// </summary>
    public void ClearStage()
    {
        for (int i = 0; i < mStageRootGO.transform.childCount; i++)
        {
            mStageRootGO.transform.GetChild(i).gameObject.SetActive(false);
            GameObject.Destroy(mStageRootGO.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < mSatoRootGO.transform.childCount; i++)
        {
            mSatoRootGO.transform.GetChild(i).gameObject.SetActive(false);
            GameObject.Destroy(mSatoRootGO.transform.GetChild(i).gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void SetupStage(int iLevel, int iStage)
    {
        // An out-of-range level is logged and the current stage and obstacles are left as they
        // are.
        if (iLevel >= GameDefines.MaxLevel)
        {
            Debug.LogError("iLevel >= GameDefines.MaxLevel");
            return;
        }

        ClearStage();

        createStage(iLevel, iStage);
        setupSatos(iLevel, iStage);
        setupObstacles();
    }

    /// <summary>
    /// Needs setupObstacles to have run so mObstacles is set.
    /// </summary>
    public void UpdateObstacles(int iPlayerLevel, Vector3 iPlayerPos)
    {
        foreach (var obstacle in mObstacles)
        {
            obstacle.ManualUpdate(iPlayerLevel, iPlayerPos);
        }
    }

    public void FinishObstacles()
    {
        foreach (var obstacle in mObstacles)
        {
            obstacle.Finish();
        }
    }

    public void setupObstacles()
    {
        // Only active objects with the Obstacle tag and an Obstacle component are kept; each gets
        // the MovablePoints root for its patrol route.
        var obstacleGOs = GameObject.FindGameObjectsWithTag("Obstacle");
        var obstacleList = new List<Obstacle>();
        foreach (var go in obstacleGOs)
        {
            var obstacle = go.GetComponent<Obstacle>();
            if (obstacle != null)
            {
                obstacleList.Add(obstacle);
            }
        }

        var patrolPointsGO = GameObject.Find("MovablePoints");
        mObstacles = obstacleList.ToArray();
        foreach (var obstacle in mObstacles)
        {
            obstacle.Init(patrolPointsGO);
        }
    }

    void createStage(int iLevel, int iStage)
    {
        var stagePrefab = Resources.Load("Stage/SciFiCity");
        // iStage is used as a yaw in degrees, e.g. 225 turns the city 225 degrees about the
        // vertical axis.
        var rotation = Quaternion.Euler(0, iStage, 0);
        var mapInstance = GameObject.Instantiate(stagePrefab, Vector3.zero, rotation) as GameObject;
        mapInstance.transform.parent = mStageRootGO.transform;

        // Same bake as on the title: sources are activated for BuildNavMesh, then only their
        // renderers are hidden.
        var rootGO = GameObject.Find("NavMeshObjects");
        var objectRootTransform = rootGO.transform;
        for (int i = 0; i < objectRootTransform.childCount; i++)
        {
            objectRootTransform.GetChild(i).gameObject.SetActive(true);
        }
        var surface = rootGO.GetComponent<NavMeshSurface>();
        surface.BuildNavMesh();
        for (int i = 0; i < objectRootTransform.childCount; i++)
        {
            objectRootTransform.GetChild(i).gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    void setupSatos(int iLevel, int iStage)
    {
    }
}
