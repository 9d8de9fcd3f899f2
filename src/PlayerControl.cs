/*
 * Moves the player by turning the raw horizontal and vertical input axes into a Rigidbody velocity
 * each time ManualUpdate is called; Start must run first to cache the Rigidbody.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
//プレイヤーのスクリプト（主に移動）
public class PlayerControl : MonoBehaviour
{
	private Rigidbody mRigidbody;
	public float PlayerSpeed = 0.5f;		//移動速度

    void Start()
    {
        mRigidbody = GetComponent<Rigidbody>();
    }

    public void ManualUpdate()
    {
		// With axes (1, 1) and PlayerSpeed 0.5 the velocity becomes (0.5, 0, 0.5); it is replaced,
		// not added, so vertical velocity is reset each call.
		float horizontalValue = CrossPlatformInputManager.GetAxisRaw("Horizontal");
		float verticalValue = CrossPlatformInputManager.GetAxisRaw("Vertical");

		//進行方向のベクトル（移動距離）
		Vector3 v = new Vector3(horizontalValue, 0, verticalValue)*PlayerSpeed;

		//プレイヤーの移動処理
		mRigidbody.velocity = v;
    }
}
