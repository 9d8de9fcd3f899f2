//プレイヤーのレベルの定義
public class PlayerLevelDefines
{
	/// <summary>
	/// Plain per-level settings record; it holds values and checks no ranges.
	/// </summary>
	public int NextLevelXp{ get; set; }  //次のレベルに必要な経験値
	public float Scale{ get; set; }      //プレイヤーの大きさ
	public float CameraDistance { get; set; }   //カメラとプレイヤーの距離
	public float Speed { get; set; }  //プレイヤーの移動速度
}
