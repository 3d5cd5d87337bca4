// The avatar, the shop, navigation and the charges screen, played through the host's scenes.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Each test drives the game through text commands on a Session and checks the returned screen dump
/// with string assertions. Scenes, seeded save data and the saved entries are reached through the
/// HostTest helpers.
/// </summary>
public class AvatarShopTests : HostTest
{
    protected override string Name => "あばたろう";

    // 登録の手順でも自分の画面でも例外は出ない
    protected override string Do(Session s, params string[] commands)
    {
        // Each step's output must be free of "Exception". Only the output of the last command is
        // returned, and it is an empty string when no commands are given.
        var result = "";
        foreach (var c in commands) Assert.DoesNotContain("Exception", result = Steps(s, c));
        return result;
    }

    /// <summary>
    /// Requires the outfit confirmation box to be on screen before answering. It clicks the named
    /// button, then runs "wait 1" so the follow-up step has run before the caller asserts on the
    /// scene.
    /// </summary>
    void Ask(Session s, string answer)
    {
        Assert.Contains("MessageBox(Clone)/Message  \"この衣装で\\nいいですか？\"", s.Run("screen"));
        Do(s, "click MessageBox(Clone)/" + answer);
        s.Run("wait 1");
    }

    [Fact]
    public void AvatarListsOwnedItemsTriesOnColoursAndYesSavesTheOutfitAndTheEntry()
    {
        // The saved tops list is seeded as "3,2". The list shows them as icon 0002 at [0] and 0003
        // at [1], and no [2], so their order on screen is not their stored order.
        using (var s = ReturningWith(t => t["MyItems"][0]["PossessionItemListStr_Tops"] = "3,2"))
        {
            Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
            Do(s, "click Canvas/SafeArea/TypeButton", "click TypeButtons/Tops");
            var screen = s.Run("screen");
            Shows(screen, "TypeButtons/Tops  \"トップス\" (bt_type_on) [button]", "Content/EquipNode(Clone)[0]/icon  (0002_tops_icon)",
                "Content/EquipNode(Clone)[1]/icon  (0003_tops_icon)");
            Assert.DoesNotContain("EquipNode(Clone)[2]", screen);

            // These clicks pick EquipNode[1] (tops 3), hair colour Color2 and skin colour Color3.
            // The checks below show that these give hue 0.3 on the hair meshes and RGBA
            // 0.7/0.5/0.35 on the skin.
            Do(s, "click EquipNode(Clone)[1]", "click TypeButtons/HairColor", "click HairColor/Color2/Button",
                "click TypeButtons/SkinColor", "click SkinColor/Color3");
            screen = s.Run("screen");
            Shows(screen, "TypeText  \"はだのいろ\"", "Player/mesh/tops_body  <0003_tops_body_spritemesh>",
                "Player/mesh/hair_back_01  <0002_hair_back_01_spritemesh hue 0.3>", "Player/mesh/skin  < color RGBA(0.700, 0.500, 0.350, 1.000)>");
            // 同じマテリアルを持つ別のモデル (複製) に別の髪色を着せても、自分の髪色は変わらない
            EquipManager.Instance.ChangeHairColor(UnityEngine.Object.Instantiate(GameData.PlayerMeshObject), new HueParam(0.6f, 1, 1));
            Assert.Contains("Player/mesh/hair_back_01  <0002_hair_back_01_spritemesh hue 0.3>", s.Run("screen"));

            // Leaving by Home asks about the changed outfit, and Yes both loads 06_Home and writes
            // the entry. Tops becomes 3, and the colours are stored as slash-joined numbers:
            // "0.3/1/1" for the hair's hue/saturation/value and "0.7/0.5/0.35" for the skin's RGB.
            Do(s, "click SceneButtonCanvas/HomeButton");
            Ask(s, "YesButton");
            Assert.Equal("06_Home", s.ActiveScene);
            Assert.Equal(3, (int)Entry()["Tops"]);
            Assert.Equal("0.3/1/1", (string)Entry()["HairColorStr"]);
            Assert.Equal("0.7/0.5/0.35", (string)Entry()["SkinColorStr"]);
        }
        // A second session started with Returning() must rebuild the player from what was saved,
        // so the tops and the hair hue 0.3 survive the restart.
        using (var s = Returning())
        {
            var screen = s.Run("screen");
            Shows(screen, "Player/mesh/tops_body  <0003_tops_body_spritemesh>", "Player/mesh/hair_front  <0002_hair_front_spritemesh hue 0.3>");
        }
    }

    [Theory]
    [InlineData("SceneButtonCanvas/HomeButton", "06_Home")]
    [InlineData("Canvas/SafeArea/ShopButton", "12_Shop")]
    [InlineData("ChagesButton", "13_Charges")]
    public void EveryWayOutOfAvatarAsksAndNoLeavesTheOutfitUnsaved(string exit, string scene)
    {
        using var s = NewPlayer();
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        Do(s, "click Canvas/SafeArea/TypeButton", "click TypeButtons/SkinColor", "click SkinColor/Color3", "click " + exit);
        Ask(s, "NoButton");
        Assert.Equal(scene, s.ActiveScene);
        // After No, the skin stays the default white both in the local EquipData save and in the
        // entry's "1/1/1" string, although Color3 had been applied on screen.
        Assert.Equal(new Color(1, 1, 1), SaveData.GetClass("EquipData", new EquipData()).SkinColor);
        Assert.Equal("1/1/1", (string)Entry()["SkinColorStr"]);
    }

    // 衣装を決めたあと、通信エラーで読み直せなかったきせかえ画面でも、変えて出るときは聞く
    [Fact]
    public void ChangesAfterAConfirmAreStillAskedAbout()
    {
        using var s = NewPlayer();
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        Do(s, "click Canvas/SafeArea/TypeButton", "click TypeButtons/SkinColor", "click SkinColor/Color3", "click Canvas/SafeArea/ShopButton");
        Ask(s, "YesButton");
        // Stopping the server makes the next visit to the avatar screen fail to reload. The error
        // box is dismissed with OK before new changes are made.
        s.Server.Stop();
        Go(s, "Canvas/SafeArea/BackButton", "08_Avatar");
        Do(s, "click MessageBox(Clone)/OKButton", "click Canvas/SafeArea/TypeButton", "click TypeButtons/SkinColor", "click SkinColor/Color1",
            "click SceneButtonCanvas/HomeButton");
        Assert.Contains("MessageBox(Clone)/Message  \"この衣装で\\nいいですか？\"", s.Run("screen"));
    }

    [Fact]
    public void CheckEquipDifferenceComparesThePendingOutfitWithTheSavedOne()
    {
        using var s = NewPlayer();
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        var equip = EquipManager.Instance;
        var mesh = GameData.PlayerMeshObject;
        var saved = GameData.UserData.EquipData;
        // Right after entering, nothing is pending, so no difference is reported.
        Assert.False(equip.CheckEquipDifference());

        // 他のモデルの着せ替え (tmpFlag なし) は数えない
        equip.StartCoroutine(equip.ChangeTops(mesh, 3, null));
        Assert.False(equip.CheckEquipDifference());
        // Each check runs right after StartCoroutine, without a frame in between. The new player's
        // saved tops is 2 (the Charges test shows 0002), so tops 3 with the flag differs and tops
        // 2 matches again.
        equip.StartCoroutine(equip.ChangeTops(mesh, 3, null, true));
        Assert.True(equip.CheckEquipDifference());
        equip.StartCoroutine(equip.ChangeTops(mesh, 2, null, true));
        Assert.False(equip.CheckEquipDifference());

        // White matches the new player's saved skin, as the exit test's default of (1,1,1) shows.
        // Restoring saved.SkinColor afterwards leaves the hair checks as the only change.
        equip.ChangeSkinColor(mesh, new Color(1, 1, 1), true);
        Assert.False(equip.CheckEquipDifference());
        equip.ChangeSkinColor(mesh, new Color(1, 0.9f, 0.8f), true);
        Assert.True(equip.CheckEquipDifference());
        equip.ChangeSkinColor(mesh, saved.SkinColor, true);

        // 髪色は参照で比べる: 同じ値でも別のインスタンスなら変更あり
        equip.ChangeHairColor(mesh, new HueParam(saved.HairHueParam.hue, saved.HairHueParam.saturation, saved.HairHueParam.value), true);
        Assert.True(equip.CheckEquipDifference());
        // Passing the saved HueParam instance itself is what clears the difference.
        equip.ChangeHairColor(mesh, saved.HairHueParam, true);
        Assert.False(equip.CheckEquipDifference());

        // 変えずに出るときは聞かない
        Go(s, "SceneButtonCanvas/HomeButton", "06_Home");
        Assert.DoesNotContain("MessageBox", s.Run("screen"));
    }

    [Fact]
    public void ShopListsPricesSoldOutAndFittingTriesOnAndBuysWithCoinsAndStars()
    {
        // The seed sets 1000 coins and 20 stars. Buying front hair [0] at 100 coins leaves 900,
        // and its id 1 is appended to the owned "2" as "2,1". The tops item bought with stars
        // brings 20 down to 10, and "3" is appended to "2".
        using var s = ReturningWith(t => { t["Users"][0]["Money"] = 1000; t["Users"][0]["StarCount"] = 20; });
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        Go(s, "Canvas/SafeArea/ShopButton", "12_Shop");
        // 最初は前髪: 1 コイン 100、2 コイン 300 (持っていて試着中)、3 スター 10
        var screen = s.Run("screen");
        Shows(screen, "Tabs/FrontHair  \"まえがみ\" (bt_tab_on) [button]", "ItemNode(Clone)[0]/icon  (0001_hair_front_icon)",
            "ItemNode(Clone)[0]/Price/Text  \"100\"", "ItemNode(Clone)[0]/Price/Image  (icon_coin_01)");
        Assert.DoesNotContain("ItemNode(Clone)[0]/SoldOutImage", screen);
        Shows(screen, "ItemNode(Clone)[1]/SoldOutImage  (soldout)", "ItemNode(Clone)[1]/FittingImage/Text (TMP)  \"試着中\"",
            "ItemNode(Clone)[2]/Price/Image  (icon_coin_02)", "Money/MoneyText  \"1,000\"");

        // 試着してコインで買う
        Do(s, "click ItemNode(Clone)[0]");
        screen = s.Run("screen");
        Assert.Contains("ItemNode(Clone)[0]/FittingImage  (fitting)", screen);
        Assert.DoesNotContain("ItemNode(Clone)[1]/FittingImage", screen);
        Assert.Contains("Player/mesh/hair_front  <0001_hair_front_spritemesh>", screen);
        Do(s, "click PurchaseButton");
        Assert.Contains("\"このアイテムを\\n購入しますか？\"", s.Run("screen"));
        Do(s, "click MessageBox(Clone)/YesButton");
        Assert.Contains("ItemNode(Clone)[0]/SoldOutImage  (soldout)", s.Run("screen"));
        Assert.Equal(900, (int)User()["Money"]);
        Assert.Equal("2,1", (string)Items()["PossessionItemListStr_Hair_Front"]);

        // スターで買う (別の部位)
        Do(s, "click Tabs/Tops", "click ItemNode(Clone)[2]", "click PurchaseButton", "click MessageBox(Clone)/YesButton", "wait 1");
        Assert.Equal(10, (int)User()["StarCount"]);
        Assert.Equal("2,3", (string)Items()["PossessionItemListStr_Tops"]);
        screen = s.Run("screen");
        Shows(screen, "Money/MoneyText  \"900\"", "Star/StarText  \"10\"");

        // Back from the shop returns to the avatar screen.
        Go(s, "Canvas/SafeArea/BackButton", "08_Avatar");
    }

    [Fact]
    public void PurchaseRefusesWhatIsOwnedOrUnaffordableAndTicketsFillTheirSlot()
    {
        // The seed sets 400 coins and 5 stars. Owned item [1] is refused as already bought, and
        // item [2] costs 10 stars against 5. Answering No to item [0] leaves the owned list "2"
        // and the 400 coins untouched.
        using var s = ReturningWith(t => { t["Users"][0]["Money"] = 400; t["Users"][0]["StarCount"] = 5; });
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        Go(s, "Canvas/SafeArea/ShopButton", "12_Shop");
        void Buy(string node, string answer = "YesButton") => Do(s, "click " + node, "click PurchaseButton", "click MessageBox(Clone)/" + answer);
        void Told(string message)
        {
            Assert.Contains("MessageBox(Clone)/Message  \"" + message + "\"", s.Run("screen"));
            Do(s, "click MessageBox(Clone)/OKButton");
        }

        Buy("ItemNode(Clone)[1]");
        Told("購入済みです。");
        Buy("ItemNode(Clone)[2]");
        Told("スターが不足しています。");
        Buy("ItemNode(Clone)[0]", "NoButton");
        Assert.Equal("2", (string)Items()["PossessionItemListStr_Hair_Front"]);
        Assert.Equal(400, (int)User()["Money"]);

        // チケット (ItemId 12 → 枠 11): 売り切れにならず、払えなくなるまで買える
        Do(s, "click Tabs/Ticket");
        // Opening the ticket tab already marks the first ticket as being tried on.
        Assert.Contains("TicketNode(Clone)[0]/FittingImage  (fitting)", s.Run("screen"));
        // One ticket at 300 coins takes 400 down to 100. Slot 11 then holds 1, and the item is not
        // marked sold out.
        Buy("TicketNode(Clone)[1]");
        Assert.Equal(1, Ticket(11));
        Assert.Equal(100, (int)User()["Money"]);
        // Purchase is clicked again with the same ticket still selected. At 300 against 100 coins
        // it is refused as short of coins, and the slot count stays at 1.
        Do(s, "click PurchaseButton");
        Do(s, "click MessageBox(Clone)/YesButton");
        Told("コインが不足しています。");
        Assert.Equal(1, Ticket(11));
    }

    [Fact]
    public void EachNavButtonLoadsItsSceneAndTheChargesScreenShowsThePlayer()
    {
        using var s = NewPlayer();
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        Go(s, "SceneButtonCanvas/AvatarButton", "08_Avatar");
        Go(s, "SceneButtonCanvas/PictureBookButton", "09_PictureBook");
        Assert.False(GameData.PlayerObjct.activeSelf);
        Go(s, "ChagesButton", "13_Charges");
        Assert.True(GameData.PlayerObjct.activeSelf);
        Assert.Contains("Player/mesh/tops_body  <0002_tops_body_spritemesh>", s.Run("screen"));
        Go(s, "ChagesButton", "13_Charges");
        Go(s, "SceneButtonCanvas/RankingButton", "10_Ranking");
        Go(s, "SceneButtonCanvas/HomeButton", "06_Home");
        Go(s, "Canvas/SafeArea/MenuButton", "14_Setting");
        Go(s, "SceneButtonCanvas/HomeButton", "06_Home");
        Go(s, "SceneButtonCanvas/BattleButton", "07_Battle");
    }
}
