//ゲーム設定
public static class GameDefines
{
	//プレイヤーの最大レベル
	public const int MaxLevel = 5;
	//最大階層
	public const int MaxStage = 8;
}
