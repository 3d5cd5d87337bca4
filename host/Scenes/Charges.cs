// 13_Charges: the charges screen; Initialize_13_Charges shows the player, the nav bar stays as it was.
namespace Host
{
    public static class ChargesScene
    {
        public static void Build()
        {
            Make.Go("Charges").AddComponent<Initialize_13_Charges>();
        }
    }
}
