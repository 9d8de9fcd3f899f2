/*
 * Represents the player's growing sphere: it follows the control target each frame, turns buffered
 * points into XP and levels, and rescales its visuals, collider, trigger, canvases, camera and
 * speed from a fixed level table. GameManager calls Setup at each stage start, SetStartPosition to
 * place it, then ManualUpdate and AddXp every frame. updateLevel publishes the current scale and
 * sphere height through GameState, which Obstacle reads to decide what can be swallowed and when
 * it counts as eaten.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    public Camera playerCamera;
    public GameObject EffectGO;
    const float ArrowRadius = 0.7f;
    [SerializeField]
    GameObject mRendererGO;
    [SerializeField]
    GameObject mColliderGO;
    [SerializeField]
    GameObject mTriggerGO;
    [SerializeField]
    GameObject mRadarCanvasGO;
    [SerializeField]
    GameObject mPointCanvasGO;
    [SerializeField]
    GameObject mXPCanvasGO;
    [SerializeField]
    GameObject mPointTextPrefab;
    [SerializeField]
    GameObject mPlayerControlGO;
    Slider mXpSlider;
    PlayerControl mPlayerControl;
    Transform mTransform;
    Transform mPlayerControlTransform;
    /// <summary>
    /// Total XP this stage, shown against the clear target; unlike mCurrentXp it is never clamped.
    /// </summary>
    int mTotalXp;
    /// <summary>
    /// Progress within the current level, reset to the leftover after each level-up.
    /// </summary>
    int mCurrentXp;
    int mLevel;
    /// <summary>
    /// The camera sits back on -z by this factor of its height, e.g. distance 2 gives local (x, 2,
    /// -1.4).
    /// </summary>
    float zDistance = 0.7f;
    /// <summary>
    /// Index is the level; NextLevelXp is the xp needed within that level. The level stops at
    /// the last entry.
    /// </summary>
    List<PlayerLevelDefines> mPlayerLevelDefines = new List<PlayerLevelDefines>()
    {
        new PlayerLevelDefines()
        {
            // Scale sizes the sphere, collider and trigger; CameraDistance sets camera height and,
            // times 0.75, sphere height; Speed goes to PlayerControl.
            NextLevelXp = 10,
            Scale = 0.5f,
            CameraDistance = 2,
            Speed = 1.1f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 30,
            Scale = 0.6f,
            CameraDistance = 2.3f,
            Speed = 1.19f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 60,
            Scale = 0.72f,
            CameraDistance = 2.65f,
            Speed = 1.28f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 100,
            Scale = 0.86f,
            CameraDistance = 3.06f,
            Speed = 1.39f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 120,
            Scale = 1.04f,
            CameraDistance = 3.52f,
            Speed = 1.5f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 150,
            Scale = 1.24f,
            CameraDistance = 4.06f,
            Speed = 1.62f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 150,
            Scale = 1.49f,
            CameraDistance = 4.67f,
            Speed = 1.75f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 150,
            Scale = 1.79f,
            CameraDistance = 5.39f,
            Speed = 2.04f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 150,
            Scale = 2.52f,
            CameraDistance = 7.28f,
            Speed = 2.39f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 200,
            Scale = 3.41f,
            CameraDistance = 9.44f,
            Speed = 2.9f,
        },
        new PlayerLevelDefines()
        {
            NextLevelXp = 3000,
            Scale = 4.6f,
            CameraDistance = 12.23f,
            Speed = 3.53f,
        },
    };

    public int TotalXp
    {
        get
        {
            return mTotalXp;
        }
    }

    public int CurrentXp
    {
        get
        {
            return mCurrentXp;
        }
    }

    public int NextXp
    {
        get
        {
            return mPlayerLevelDefines[mLevel].NextLevelXp;
        }
    }

    public float CurrentScale
    {
        get
        {
            return mPlayerLevelDefines[mLevel].Scale;
        }
    }

    public int Level
    {
        get
        {
            return mLevel;
        }
    }

    public Vector3 Pos
    {
        get
        {
            return mTransform.position;
        }
    }

    void Start()
    {
        // This must run before anything calls ManualUpdate or Pos, which rely on the transforms
        // cached here.
        mPlayerControl = mPlayerControlGO.GetComponent<PlayerControl>();
        mXpSlider = GameObject.Find("XpSlider").GetComponent<Slider>();
        mTransform = transform;
        mPlayerControlTransform = mPlayerControlGO.transform;
    }

    public void ManualUpdate()
    {
        // Copies the control target's position, which PlayerControl.ManualUpdate moved just before
        // in the same frame.
        mTransform.position = mPlayerControlTransform.position;
    }

    public void Setup()
    {
        // Resets to level 0; updateLevel then rescales everything and publishes level 0's scale
        // and sphere height to GameState.
        mTotalXp = 0;
        mCurrentXp = 0;
        mLevel = 0;
        updateXpUI();
        updateLevel();
        resetYamadaRadars();
    }

    public void SetStartPosition(Vector3 iPosition)
    {
        mPlayerControlGO.transform.position = iPosition;
        transform.position = iPosition;
        // Setting the camera straight to level 0's distance is needed because changeCameraDistance
        // only moves it while it is lower than the target; this also ends a run of that coroutine
        // started by Setup.
        playerCamera.transform.localPosition = Vector3.zero;
        playerCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
        setCameraDistance(mPlayerLevelDefines[0].CameraDistance);
    }

    public void ShowCompleteEffect()
    {
        var position = transform.position;
        // The effect sits on the ground under the player and is scaled to the current level.
        position.y = 0;
        var effect = Instantiate(EffectGO, position, Quaternion.identity);
        var baseScale = mPlayerLevelDefines[mLevel].Scale;
        effect.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
    }

    void resetYamadaRadars()
    {
    }

    public void UpdateYamadaRadars(GameObject[] yamadaGOs)
    {
    }

    public void AddXp(int iXp)
    {
        // Current XP cannot drop below 0 on negative points, while total XP can.
        mCurrentXp = Mathf.Max(0, mCurrentXp + iXp);
        mTotalXp += iXp;

        var go = Instantiate(mPointTextPrefab);
        go.transform.SetParent(mPointCanvasGO.transform);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;

        // The popup is sized to 0.4 times the level's scale.
        go.GetComponent<AddPointUI>().Setup(iXp, mPlayerLevelDefines[mLevel].Scale * 0.4f);


        // At most one level-up per call, with the surplus carried over, e.g. level 0 needs 10: 8
        // plus 5 gives level 1 with 3; the last level never rises further.
        if (mCurrentXp >= NextXp && mLevel < mPlayerLevelDefines.Count - 1)
        {
            mCurrentXp -= NextXp;
            mLevel += 1;
            updateLevel();
        }
        updateXpUI();
    }

    void updateXpUI()
    {
        // Fraction of the current level's requirement, e.g. 3 of 30 gives 0.1.
        mXpSlider.value = (float)mCurrentXp / NextXp;
    }

    void updateLevel()
    {
        var baseScale = mPlayerLevelDefines[mLevel].Scale;

        // グローバルの状態に反映
        GameState.PlayerScale = baseScale;

        mRendererGO.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
        // Sphere height follows camera distance, e.g. level 0 gives 2 * 0.75 = 1.5; obstacles
        // rising above this height count as eaten.
        var sphereY = mPlayerLevelDefines[mLevel].CameraDistance * 0.75f;

        GameState.SphereY = sphereY;

        mRendererGO.transform.localPosition = new Vector3(0, sphereY, 0);
        mColliderGO.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
        mColliderGO.transform.localPosition = new Vector3(0, sphereY, 0);
        mTriggerGO.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
        mRadarCanvasGO.transform.localScale = new Vector3(baseScale, baseScale, baseScale);
        // A positive safe-area offset lowers the point and XP canvases slightly, e.g. 0.8 instead
        // of 0.85 of sphere height.
        var hasNotch = Screen.safeArea.y > 0;
        var pointUIBaseY = hasNotch ? sphereY * 0.8f : sphereY * 0.85f;
        var newScale = 0.005f * baseScale;
        mPointCanvasGO.transform.localScale = new Vector3(newScale, newScale, newScale);
        mPointCanvasGO.transform.localPosition = new Vector3(0, pointUIBaseY, 0);
        var xpUIBaseY = hasNotch ? sphereY * 0.65f : sphereY * 0.7f;
        mXPCanvasGO.transform.localScale = new Vector3(newScale, newScale, newScale);
        mXPCanvasGO.transform.localPosition = new Vector3(0, xpUIBaseY, 0);

        // Player Cameraの更新
        var newCameraDistance = mPlayerLevelDefines[mLevel].CameraDistance;
        StartCoroutine(changeCameraDistance(newCameraDistance));
    	
        // キャラクターのスピードを変更
        mPlayerControl.PlayerSpeed = mPlayerLevelDefines[mLevel].Speed;

        // The control target never shrinks below scale 2, so it only grows from level 8, whose
        // scale is 2.52.
        var controllerScale = Mathf.Max(2.0f, baseScale);
        mPlayerControlGO.transform.localScale = new Vector3(controllerScale, controllerScale, controllerScale);
    }

    /// <summary>
    /// Slerps from the start position with t = i * 2 * deltaTime, so at a steady 60 fps it arrives
    /// after 30 frames; the loop only runs while the camera is lower than the target height.
    /// </summary>
    IEnumerator changeCameraDistance(float cameraDistance)
    {
        var startPosition = playerCamera.transform.localPosition;
        Vector3 endPosition = new Vector3(startPosition.x, cameraDistance, -cameraDistance * zDistance);
        for (int i = 1; playerCamera.transform.localPosition.y < cameraDistance; i++)
        {
            playerCamera.transform.localPosition = Vector3.Slerp(startPosition, endPosition, i * 2.0f * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Moves the camera at once, without the transition.
    /// </summary>
    void setCameraDistance(float cameraDistance)
    {
        var currentPosition = playerCamera.transform.localPosition;
        Vector3 endPosition = new Vector3(currentPosition.x, cameraDistance, -cameraDistance * zDistance);

        playerCamera.transform.localPosition = endPosition;
    }
}
