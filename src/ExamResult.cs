// 順位戦の結果
public enum ExamResult
{
    Up,     // ランクアップ
    Down,   // ランクダウン
    Same    // そのまま
}
