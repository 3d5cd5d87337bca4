// アニメーターコントローラーの種類
public enum AnimatorControllerType
{
    /// <summary>
    /// GameData.SetAnimatorController acts only on Basic and Battle; other values leave the
    /// controller unchanged.
    /// </summary>
    None,
    Standing,
    Battle,
    Lose,
    Basic
}
