// ランキングの種類
public enum RankingType
{
    Ranking,                // 全国
    Ranking_PrefecturesId,  // 県内
    PrefecturesRanking      // 都道府県別
}
