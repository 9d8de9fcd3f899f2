/*
 * Shows a gained amount as "+N" text at the given scale, then removes its own object one second
 * later through a coroutine started in Setup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

//獲得したポイントを表示するUI（少しして消える）
public class AddPointUI : MonoBehaviour
{
	//表示する時間
	const float ShowTime = 1.0f;

	//ポイントを大きさに合わせて表示する
	public void Setup(int iPoint, float iScale)
	{
		GetComponent<Text>().text = "+" + iPoint;
		transform.localScale = new Vector3(iScale, iScale, iScale);
		StartCoroutine(hide());
	}

	//表示時間が過ぎたら削除する
	private IEnumerator hide()
	{
		yield return new WaitForSeconds(ShowTime);
		Destroy(gameObject);
	}
}
