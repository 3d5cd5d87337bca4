// テレビの表示状態(最初の表示で必ず切り替わるようにNoneを先頭にする)
public enum TVState
{
    None,
    Ranking,    // ランキング開催中
    NoRanking,  // ランキング休止中
    Exam        // 順位戦
}
