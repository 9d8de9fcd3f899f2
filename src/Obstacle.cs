/*
 * Patrols a NavMesh route until the player is big enough to swallow it. When the player's trigger
 * touches it and GameState.PlayerScale is at least its footprint, the body becomes non-kinematic
 * and the agent stops; ManualUpdate then pulls it toward the player each frame, and once it rises
 * above GameState.SphereY it is deactivated and its Point goes to the GameState buffer and
 * ScoreManager. After the player leaves, 60 frames outside the trigger restore kinematic patrol.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Obstacle : MonoBehaviour
{
    public Category Category = Category.None;

    const int delayFrameCount = 60;
    const float stageRootScale = 0.2f; // StageRootのScale。0.2xで実際のサイズに戻す
    const float satoY = 3.0f;

    public int Point = 1;
    public int PatrolPatternIndex;
    public float FalledThreshold = -1;
    public bool IsRandomPatrol;
    float internalFalledThreshold;
    bool isInTrigger;
    Rigidbody mRigidbody;
    Transform[] mPoints;
    NavMeshAgent mAgent;
    int mDestIndex;
    float mColliderLength;

    /// <summary>
    /// Footprint is the larger of box width and depth in world units plus a 10% margin, e.g. size x
    /// 5 and scale x 2 give 5 * 0.2 * 2 * 1.1 = 2.2, so the player must reach scale 2.52.
    /// </summary>
    public void Init(GameObject iPatrolRootGO)
    {
        internalFalledThreshold = 10;
        mAgent = GetComponent<NavMeshAgent>();
        if (mAgent != null)
        {
            InitNextPoint(iPatrolRootGO);
        }

        var boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            mColliderLength = Mathf.Max(boxCollider.size.x * stageRootScale * transform.localScale.x, boxCollider.size.z * stageRootScale * transform.localScale.z);
            mColliderLength *= 1.1f;
        }
        else
        {
            // Without a box collider the footprint is 0, so a player of any size can swallow it.
            mColliderLength = 0;
        }
        mRigidbody = GetComponent<Rigidbody>();
    }

    public void ManualUpdate(int iPlayerLevel, Vector3 iPlayerPos)
    {
        // Deactivated obstacles have already been scored and are skipped.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (!mRigidbody.isKinematic)
        {
            // Each frame closes 10% of the horizontal gap to the player, e.g. x from 10 toward 0
            // becomes 9; height is left to physics.
            var x = Mathf.Lerp(transform.position.x, iPlayerPos.x, 0.1f);
            var z = Mathf.Lerp(transform.position.z, iPlayerPos.z, 0.1f);
            var pos = transform.position;
            pos.x = x;
            pos.z = z;
            transform.position = pos;
        }

        if (transform.position.y > GameState.SphereY && !mRigidbody.isKinematic)
        {
            // e.g. Point 3 at player level 5 qualifies because 6 > 5.
            if (Point * 2 > iPlayerLevel)
            {
                feedback(iPlayerLevel);
            }

            GameState.Instance.AddPoint(Point);
            // Deactivating it makes ManualUpdate return early from now on, so it is scored only
            // once.
            gameObject.SetActive(false);

            ScoreManager.Total += Point;
            switch (Category)
            {
                case Category.People: ScoreManager.People += 1; break;
                case Category.Vehicle: ScoreManager.Vehicle += 1; break;
                case Category.Sign: ScoreManager.Sign += 1; break;
                default: break;
            }
        }
        else if (mAgent != null && !isInTrigger && mAgent.enabled && mAgent.isOnNavMesh && !mAgent.pathPending)
        {
            // Patrol only runs while on the mesh, out of the player's trigger and with the path
            // computed; within 0.5 units it moves on.
            if (mAgent.remainingDistance <= 0.5f)
            {
                GotoNextPoint();
            }
        }
    }

    public void Finish()
    {
        if (mAgent != null)
        {
            mAgent.enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && GameState.PlayerScale >= mColliderLength)
        {
            mRigidbody.isKinematic = false;
            if (mAgent != null)
            {
                mAgent.enabled = false;
            }
            isInTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            isInTrigger = false;
            // Started by name; it restores the kinematic body and agent unless the player
            // re-enters first.
            StartCoroutine("DelayMethod");
        }
    }

    // kinematicによるすり抜けを防ぐため、一定時間経過後にtriggerから出たらkinamaticをオフにする
    IEnumerator DelayMethod()
    {
        for (var i = 0; i < delayFrameCount; ++i)
        {
            // 重なっていたら処理終了
            if (isInTrigger)
            {
                yield break;
            }

            // 1フレーム待つ
            yield return null;
        }
        mRigidbody.isKinematic = true;

        if (mAgent != null)
        {
            mAgent.enabled = true;
        }
    }

    void InitNextPoint(GameObject iPatrolRootGO)
    {
        // PatrolPatternIndex selects a child of the patrol root, whose own children are the
        // route's points in order.
        var pattern = iPatrolRootGO.transform.GetChild(PatrolPatternIndex);
        var points = new List<Transform>();
        for (int i = 0; i < pattern.childCount; i++)
        {
            points.Add(pattern.GetChild(i));
        }
        mPoints = points.ToArray();

        // Starts at the nearest point by squared distance; on a tie the lower index wins.
        int minIndex = 0;
        float minSqrMagnitude = float.MaxValue;
        for (int i = 0; i < mPoints.Length; i++)
        {
            var sqrMagnitude = (mPoints[i].position - transform.position).sqrMagnitude;
            if (sqrMagnitude < minSqrMagnitude)
            {
                minSqrMagnitude = sqrMagnitude;
                minIndex = i;
            }
        }

        mAgent.destination = mPoints[minIndex].position;
        mDestIndex = minIndex;
    }

    void GotoNextPoint()
    {
        // Wraps around, e.g. with 3 points index 2 goes to 0.
        mDestIndex = ++mDestIndex % mPoints.Length;
        mAgent.destination = mPoints[mDestIndex].position;
    }

    void feedback(int iPlayerLevel)
    {
    }
}
