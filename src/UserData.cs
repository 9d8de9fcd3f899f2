/*
 * Keeps the cumulative score in PlayerPrefs, reading 0 when unset and saving on every assignment.
 */
using UnityEngine;

//ユーザーデータの管理
public class UserData
{
	//累積ポイントを保存する
	public static int CumulativeScore
    {
        get { return PlayerPrefs.GetInt("CumulativeScore", 0); }
        set { PlayerPrefs.SetInt("CumulativeScore",value); PlayerPrefs.Save(); }
    }

}
