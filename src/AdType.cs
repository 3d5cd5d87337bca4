// 動画広告の種類
public enum AdType
{
    Home,           // ホームのプレゼント
    BattleContinue, // バトルのコンティニュー
    LoginBonus      // ログインボーナス2倍
}
