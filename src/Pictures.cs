//図鑑
public static class Pictures
{
    public const int MAX_BUTTON_NUM = 20;   // 1ページのボタン数(1行4個×5行)
}
