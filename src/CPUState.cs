// CPUの状態
public enum CPUState
{
    Normal,
    Cheat   // ズル(先読み)
}
