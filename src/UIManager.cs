/*
 * Drives the canvas named Canvas_UI, whose direct children are the Title, Game and Result panels.
 * ShowUI activates the panel matching a Step, hides the rest, then runs that step's setup, which
 * finds text and image objects by name and caches them. Start must find the canvas before ShowUI
 * or ApplySafeArea run. The Game setup must run before UpdateTime, UpdateXp or StartLoading use
 * the cached fields. Scores come from ScoreManager and UserData, translated strings from
 * LeanLocalization, and the play count from GameState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GoogleMobileAds.Api;
using GooglePlayGames;

//選ぶ階のデリゲートたち
public delegate void SelectStage(int n);

//ゲームのUIを管理する（タイトル・リザルト（メニュー）とゲーム）
public class UIManager : MonoBehaviour
{
	//アニメーションするバー
    public Image TimeImage;
	//残り時間を表示するテキスト
	public Text TimeText;

	//階選択ボタンのプレハブ
	public GameObject StageButtonPrefab;

	//階を選択することを通知するアクション
	public SelectStage SelectStage;

	//親のゲームオブジェクト
	private GameObject mCanvasGO;
	//カウントダウンのテキスト
	private Text mCountDownText;

	//ロードのテキスト、背景
	private Image mLoadingImage;
	private Text mLoadingText;

	//ローディング中にでるテキスト
	private Text mTipsText;

	//現在のポイントでるテキスト
	private Text mCurrentPointText;

	//初期化
	void Start()
	{
		//親の取得
		mCanvasGO = GameObject.Find("Canvas_UI");

		//セーフエリアを適用させる
		ApplySafeArea();

		//タイトルのUIを表示させる
		ShowUI(Step.Title);
	}

	//UIを表示させる
    public void ShowUI(Step iStep)
    {
		//変更させるゲームオブジェクトの取得
		string strGOName = getGOName(iStep);

		//UIの管理
		for (int i = 0; i < mCanvasGO.transform.childCount; i++)
		{
			// Any child whose name differs from the step's name is hidden, including children that
			// match no step.
			GameObject ui = mCanvasGO.transform.GetChild(i).gameObject;

			//表示させるUIのみを表示状態にして他は非表示
			if (ui.name == strGOName)
			{
				ui.SetActive(true);
			}
			else
			{
				ui.SetActive(false);
			}
		}

		//各シーンに必要な設定を行う
        switch (iStep)
        {
            case Step.Title:
				//タイトルのUIをセットアップする
				setupTitle();
				break;
			case Step.Game:
				//ゲームのUIをセットアッフする
				setupGame();
	            break;
            case Step.Result:
				//結果のUIをセットアップする
				setupResult();
				break;
            default:
	            break;
        }
    }
		
	//現在のポイントを更新する
	public void UpdateXp(int iXp, int iGoalPoint)
	{
		// Shows the XP with a pt suffix, so 120 becomes "120 pt".
		mCurrentPointText.text = iXp + " pt";
	}

	//時間を更新
    public void UpdateTime(int remainTime, float ratio)
    {
		//残り時間のテキスト
        TimeText.text = remainTime.ToString();

		//残り時間のゲージ
        TimeImage.fillAmount = ratio;

		//ゲーム終了10秒前になったらカウントダウンを表示する
		if (remainTime <= 10)
		{
			// From 10 seconds down, the countdown that setupGame made transparent becomes fully
			// opaque and shows the number.
			Color color = mCountDownText.color;

			color.a = 1.0f;

			mCountDownText.color = color;

			mCountDownText.text = remainTime.ToString();
		}

    }

	//ローディングを開始させる
	public void StartLoading()
	{
		//既に表示されているローディングのテキストは消す
		if (mLoadingText != null)
		{
			// Hides the loading text so only the background remains while it fades.
			mLoadingText.gameObject.SetActive(false);
		}

		//ローディング開始
		StartCoroutine(loading());
	}

	//ローディング
	private IEnumerator loading()
	{
		// Lowers the background alpha by each frame's deltaTime, so from alpha 1 it fades in about
		// one second; the loop stops once alpha is zero or below.
		Color color;
		do{
			//だんだん薄くさせる
			color = mLoadingImage.color;
			color.a -= Time.deltaTime;
			mLoadingImage.color = color;
			yield return null;

			//薄くしていって完全に透明になるまで処理をする
			color = mLoadingImage.color;
		}while (color.a > 0f);
	}

	//タイトルシーンのUIのセットアップ
	private void setupTitle()
	{
		//タイトルの取得
		GameObject TitleGO = GameObject.Find("Title");
    
		//開始テキストの取得（各言語に合わせて表示する）
		string s = Lean.Localization.LeanLocalization.GetTranslationText("Start");
		GameObject.Find("TutorialStartText").GetComponent<Text>().text = s;

		return;

	}
	//ゲームシーンのUIのセットアップ
	private void setupGame()
	{
		GameObject GameGO = GameObject.Find("Game");

		//Tips表示
		for (int i = 0; i < GameGO.transform.childCount; i++)
		{
			GameObject uis = GameGO.transform.GetChild(i).gameObject;

			//ローディングの画像
			if (uis.name == "LoadingBG")
			{
				// The loading background starts fully opaque so StartLoading can fade it out.
				uis.SetActive(true);
				mLoadingImage = uis.GetComponent<Image>();

				Color color = mLoadingImage.color;
				color.a = 1.0f;
				mLoadingImage.color = color;
			}
			//開始までのカウントダウン
			else if (uis.name == "CountDownText")
			{
				mCountDownText = uis.GetComponent<Text>();

				Color color = mCountDownText.color;
				// The countdown stays invisible until UpdateTime reaches 10 seconds.
				color.a = 0f;
				mCountDownText.color = color;
			}
			//ローディング中のテキスト
			else if (uis.name == "LoadingText")
			{
				mLoadingText = uis.GetComponent<Text>();
				uis.SetActive(true);

				// The tips text is the first child of LoadingText. PlayCount is read before it is
				// incremented at the end, so successive games alternate between the keys Tips0 and
				// Tips1.
				mTipsText = uis.transform.GetChild(0).gameObject.GetComponent<Text>();

				//表示するテキスト
				int n = GameState.PlayCount % 2;

				//表示するテキストを決める
				mTipsText.text = Lean.Localization.LeanLocalization.GetTranslationText("Tips" + n);
			}
		}

		// Found anywhere in the scene and cached for UpdateXp.
		mCurrentPointText = GameObject.Find("CurrentPointText").GetComponent<Text>();

		//プレイ回数の追加
		GameState.PlayCount++;
    }

	//リザルトシーンのUIのセットアップ
	private void setupResult()
	{

		//ポイント表示
		GameObject.Find("PointText").GetComponent<Text>().text = ScoreManager.Total + " pt";

		//累積ポイント表示
		GameObject.Find("CumulativeText").GetComponent<Text>().text = UserData.CumulativeScore + " pt";


		//日本語と英語ではつける単位が異なる
		string PeopleUnit = string.Empty;
		string VehicleUnit = string.Empty;
		string SignUnit = string.Empty;
		// Units are added only in Japanese; other languages show the bare count.
		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			PeopleUnit = " 人";
			VehicleUnit = " 台";
			SignUnit = " 個";
		}
		//人の数
		GameObject.Find("PeopleText").GetComponent<Text>().text = ScoreManager.People + PeopleUnit;

		//自動車の数
		GameObject.Find("VehicleText").GetComponent<Text>().text = ScoreManager.Vehicle + VehicleUnit;
        
		//設置物の数
		GameObject.Find("SignText").GetComponent<Text>().text = ScoreManager.Sign + SignUnit;
    }

	//現在のシーンに合わせたゲームオブジェクトの名前を取得する
    private string getGOName(Step iStep)
    {
        switch (iStep)
        {
            case Step.Title:
                return "Title";
            case Step.Game:
                return "Game";
            case Step.Result:
                return "Result";
            default:
                // Step.None or any other value throws, so ShowUI must receive Title, Game or
                // Result.
                throw new Exception("Unexpected iStep");
        }
    }
		
	//Canvasにセーフエリアを適用させる
	private void ApplySafeArea()
	{
		//Canvasの直下にある全てのオブジェクトに適用させる
		for (int i = 0; i < mCanvasGO.transform.childCount; i++)
		{
			RectTransform rt = mCanvasGO.transform.GetChild(i).gameObject.GetComponent<RectTransform>();

			var safeArea = Screen.safeArea;
			var anchorMin = safeArea.position;
			var anchorMax = safeArea.position + safeArea.size;

			//セーフエリアを割合で取得
			anchorMin.x /= Screen.width;
			// Turns the pixel safe area into 0–1 anchor fractions. A 1125 by 2436 screen with a
			// safe area from y 102, height 2202, gives y anchors of about 0.042 to 0.946.
			anchorMin.y /= Screen.height;
			anchorMax.x /= Screen.width;
			anchorMax.y /= Screen.height;

			//セーフエリアをCanvasに適用させる
			rt.anchorMin = anchorMin;
			rt.anchorMax = anchorMax;
		}
	}

	//機種がタブレットか判定する
	private bool isTablet()
	{
		// Height over width below 1.775 counts as a tablet: 2048 by 1536 gives 1.33 (tablet),
		// while 1920 by 1080 gives 1.78 (not).
		return System.Convert.ToDouble(Screen.height) / System.Convert.ToDouble(Screen.width) < 1.775;
	}
}
