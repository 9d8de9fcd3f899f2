//スコアマネージャー（シーン通して保存される）
public class ScoreManager
{
	//総合
	public static int Total = 0;
	//人
	public static int People = 0;
	//その他
    public static int Vehicle = 0;
	//設置物
    public static int Sign = 0;

	//スコアをリセットする
    public static void Reset()
    {
		// These static fields survive scene loads, so this must run before each new play.
		Total = 0;
		People = 0;
		Vehicle = 0;
		Sign = 0;
    }
}
