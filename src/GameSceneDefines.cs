//ゲームの各Step定義
public enum Step
{
    /// <summary>
    /// No UI panel matches None, and ShowUI throws for it.
    /// </summary>
    None = 0,
    Title = 1,
    Game,
    Result,
}

//カテゴリー定義
public enum Category
{
    None = 0,
    People,     //人
    Vehicle,    //車
    Sign        //設置物
}
