/*
 * Loads the scene named GameScene when StartGame is called; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//タイトルシーンのマネージャー
public class TitleManager : MonoBehaviour
{
	//初期化
    void Start()
    {
	
    }

	//更新処理
    void Update()
    {
    }

	//ゲーム開始
    public void StartGame()
    {
        SceneManager.LoadScene("GameScene");
    }
}
