// バトルモード
public enum BattleMode
{
    Ranking,    // ランキング開催中
    NoRanking,  // ランキング休止中
    Exam        // 順位戦(ランクバトル)
}
