// The settings and the screen parts, played through the host's scenes, as typed commands.
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests;

public class SettingTests : HostTest
{
    public override void Dispose()
    {
        UnityEngine.Screen.width = 750;
        UnityEngine.Screen.height = 1334;
        base.Dispose();
    }

    protected override string Name => "たろう";

    // 初回は登録してホームへ、二回目からはタイトルからホームへ。ホームの「設定」で設定画面
    Session ToSettings(bool registered = false)
    {
        var s = registered ? Returning(wait: 2) : NewPlayer(wait: 2);
        Go(s, "MenuButton", "14_Setting");
        return s;
    }

    [Fact]
    public void ShowsTheIdAndNameAndSoundSwitchesAreKeptAcrossARestart()
    {
        using (var s = ToSettings())
        {
            var screen = Screen(s);
            Shows(screen, "UserInfo/UserID  \"XZ1HP\"", "UserInfo/UserName  \"たろう\"", "Menu/BGMOnButton  \"BGM ON\" (bt_on)",
                "Menu/SEOffButton  \"SE OFF\" (bt_off)");

            Do(s, "click Menu/BGMOffButton");
            Do(s, "click Menu/SEOffButton");
            Assert.Contains("BGM停止", s.Log);
            var audio = SingletonMonoBehaviour<AudioManager>.Instance;
            Assert.Equal((1, 1), (audio.GetBGMFlag(), audio.GetSEFlag()));
            screen = Screen(s);
            Shows(screen, "Menu/BGMOnButton  \"BGM ON\" (bt_off)", "Menu/BGMOffButton  \"BGM OFF\" (bt_on)", "Menu/SEOffButton  \"SE OFF\" (bt_on)");
        }
        using (var s = ToSettings(registered: true))
        {
            Assert.DoesNotContain("BGM再生: Title", s.Log);
            var screen = Screen(s);
            Shows(screen, "Menu/BGMOffButton  \"BGM OFF\" (bt_on)", "Menu/SEOnButton  \"SE ON\" (bt_off)");

            // オンに戻すとホームで鳴っていた曲が再開する
            Do(s, "click Menu/BGMOnButton");
            Assert.Equal("BGM再生: Title", s.Log[^1]);
            Do(s, "click Menu/SEOnButton");
            Assert.Contains("Menu/SEOnButton  \"SE ON\" (bt_on)", Screen(s));
            Assert.Equal(2, PlayerPrefs.GetInt("SESetting"));
        }
    }

    [Fact]
    public void RenameRefusesEmptyAndDirtyNamesThenSavesAndShowsTheNewOne()
    {
        using (var s = ToSettings())
        {
            Do(s, "click Menu/ReNameButton");
            Assert.Contains("SafeArea/NameInput(Clone)/InputField  [input \"たろう\"]", Screen(s));
            Do(s, "type NameInput(Clone)/InputField  ");
            Do(s, "click NameInput(Clone)/OKButton");
            Assert.Contains("MessageBox(Clone)/Message  \"名前が入力されていません。\"", Screen(s));
            Do(s, "click MessageBox(Clone)/OKButton");
            Do(s, "type NameInput(Clone)/InputField くそやろう");
            Do(s, "click NameInput(Clone)/OKButton");
            Assert.Contains("MessageBox(Clone)/Message  \"その名前は使えません。\"", Screen(s));
            Do(s, "click MessageBox(Clone)/OKButton");
            // 断られた名前も「いいえ」の名前も残らない
            Do(s, "type NameInput(Clone)/InputField さぶろう", "click NameInput(Clone)/OKButton", "click MessageBox(Clone)/NoButton");
            Assert.Equal("たろう", GameData.UserData.UserName);

            Do(s, "type NameInput(Clone)/InputField じ ろう");
            Do(s, "click NameInput(Clone)/OKButton");
            Go(s, "MessageBox(Clone)/YesButton", "14_Setting");
            var screen = Screen(s);
            Shows(screen, "UserInfo/UserName  \"じろう\"", "PlayerName/NameText  \"じろう\"");
            Assert.DoesNotContain("NameInput", screen);
        }
        Assert.Equal("じろう", (string)User()["UserName"]);
        Assert.Contains(Tables()["Entries"].AsArray(), e => (int)e["UserId"] == 1 && (string)e["UserName"] == "じろう");
    }

    [Fact]
    public void SupportMailsOpenMailtoWithSubjectAndBodyWhileTheMenuWaitsAndLinksOpenTheirPages()
    {
        using var s = ToSettings();
        Assert.DoesNotContain("MailPopUp", Screen(s));
        Do(s, "click Menu/SupportButton");
        Assert.Contains("Menu/LegalButton  \"利用規約\" [button, off]", Screen(s));
        Do(s, "click MailPopUp/FailureButton");
        Do(s, "click MailPopUp/RequestButton");
        Do(s, "click MailPopUp/EtcButton");
        var mails = Application.OpenedUrls.Select(Uri.UnescapeDataString).ToList();
        var kinds = new[] { ("不具合", "不具合の内容"), ("要望", "ご意見・ご要望の内容"), ("その他", "その他の内容") };
        Assert.Equal(3, mails.Count);
        for (int i = 0; i < 3; i++)
        {
            Assert.StartsWith("mailto:support.android@support.example?subject=【ておしずもう】 " + kinds[i].Item1 + "&body=", mails[i]);
            Assert.Contains("返信のメールは｢support.android@support.example｣から届きます。", mails[i]);
            Assert.Contains(" " + kinds[i].Item2 + "をご記入ください", mails[i]);
            Assert.Contains("お客様ID : XZ1HP\nお名前   : たろう\nDevice   : ", mails[i]);
            Assert.EndsWith("Ver      : 1.0.0\n", mails[i]);
        }
        Assert.DoesNotContain("+", Application.OpenedUrls[0]);

        Do(s, "click MailPopUp/CloseButton");
        var screen = Screen(s);
        Assert.DoesNotContain("MailPopUp", screen);
        Assert.Contains("Menu/LegalButton  \"利用規約\" [button]", screen);

        foreach (var b in new[] { "LegalButton", "ReviewButton", "PrivacyPolicyButton", "TradeLawButton" }) Do(s, "click Menu/" + b);
        Assert.Equal(new[]
        {
            "http://publisher.example/transaction/handpush_legal.html", "https://play.google.com/store/apps/details?id=YOUR_APP_ID",
            "http://publisher.example/transaction/privacy.html", "http://publisher.example/transaction/agreement.html",
        }, Application.OpenedUrls.Skip(3));
    }

    [Fact]
    public void CharacterListOpensWithTheBundleTextClosesScrolledBackAndTitleReturns()
    {
        using var s = ToSettings();
        Assert.DoesNotContain("SafeArea/CharacterList/", Screen(s));
        Do(s, "click Menu/CharacterListButton");
        var text = File.ReadAllText(Path.Combine(StubPlayer.AssetsRoot, "Assets/AssetBundleMaterials/Descriptions/CharacterList.txt")).TrimStart('\uFEFF');
        Assert.Equal(text, Text("Canvas_UI/SafeArea/CharacterList/Scroll View/Viewport/Content/Text"));
        Assert.Contains("チーバくん", Screen(s));

        var content = GameObject.Find("Canvas_UI/SafeArea/CharacterList/Scroll View/Viewport/Content").transform;
        content.localPosition = new Vector3(0, 800, 0);
        Do(s, "click CharacterList/CloseButton");
        Assert.DoesNotContain("SafeArea/CharacterList/", Screen(s));
        Assert.Equal(Vector3.zero, content.localPosition);

        Go(s, "Menu/ReturnTitleButton", "03_Title", wait: 2);
    }

    [Fact]
    public void ShapedButtonRefusesATouchOnATransparentPixel()
    {
        using var s = ToSettings();
        Do(s, "click Menu/CharacterListButton");
        var close = GameObject.Find("Canvas_UI/SafeArea/CharacterList/CloseButton");
        var mask = close.GetComponent<RaycastMask>();
        Vector2 centre = close.transform.position;
        Assert.True(mask.IsRaycastLocationValid(centre, null));
        Assert.True(mask.IsRaycastLocationValid(centre + new Vector2(-31, 0), null));
        Assert.False(mask.IsRaycastLocationValid(centre + new Vector2(-31, -31), null));
        Assert.False(mask.IsRaycastLocationValid(centre + new Vector2(30, 30), null));

        // 中心まで透明な絵なら押せない
        var image = close.GetComponent<Image>();
        var round = image.sprite;
        image.sprite = Make.Blank("clear");
        Assert.Contains("does not hit (RaycastMask)", s.Run("click CharacterList/CloseButton"));
        Assert.Contains("CharacterList/CloseButton", Screen(s));
        image.sprite = round;
        Do(s, "click CharacterList/CloseButton");
        Assert.DoesNotContain("CharacterList/CloseButton", Screen(s));
    }

    [Fact]
    public void CameraBackgroundGradientAndFontFollowTheScreen()
    {
        using var s = ToSettings();
        UnityEngine.Screen.width = 1536;
        UnityEngine.Screen.height = 2048;
        s.Run("key Space");
        Assert.Equal("14_Setting", s.ActiveScene);

        // 1080x1920 の絵を 3:4 の画面に: 幅 0.75、左右に 0.125 の余白
        var rect = Camera.main.rect;
        Assert.Equal((0.125f, 0f, 0.75f, 1f), (rect.x, rect.y, rect.width, rect.height));
        Assert.Equal(new Vector2(1152, 2048), Find<RectTransform>("Canvas_UI/Background").sizeDelta);

        var title = Find<Text>("Canvas_UI/SafeArea/Title");
        var gradation = title.GetComponent<GradationController>();
        var mesh = title.RebuildMesh();
        Assert.Equal(6, mesh.Count);
        Assert.Equal(new[] { true, true, false, false, false, true }, mesh.Select(v => v.color == gradation.colorTop).ToArray());
        Assert.All(new[] { 2, 3, 4 }, i => Assert.Equal(gradation.colorBottom, mesh[i].color));

        foreach (var text in new[] { "UserID", "UserName" })
            Assert.Equal("07_nukumaru SDF", Find<TMPro.TextMeshProUGUI>("Canvas_UI/SafeArea/UserInfo/" + text).font.name);
    }

    [Fact]
    public void TitleRainbowThenMountainsTurnUpright()
    {
        using var s = Launch();
        // クリックのあとの 0.5 秒のうちにタイトルが開き、虹が回り始めている
        s.Run("click MessageBox(Clone)/OKButton");
        Assert.Equal("03_Title", s.ActiveScene);
        var rainbow = GameObject.Find("Canvas_Title/SafeArea/Rainbow").transform;
        var mountains = GameObject.Find("Canvas_Title/SafeArea/Mountains").transform;
        Assert.InRange(rainbow.localEulerAngles.x, 1f, 89f);
        Assert.InRange(mountains.localEulerAngles.x, 89.9f, 90.1f);
        StubPlayer.Run(1f);
        Assert.Equal(0f, rainbow.localEulerAngles.x, 3);
        Assert.InRange(mountains.localEulerAngles.x, 1f, 89f);
        StubPlayer.Run(1f);
        Assert.Equal(0f, mountains.localEulerAngles.x, 3);
    }

    [Fact]
    public void TheReturnButtonTakesAnEventSetBeforeItsFirstFrame()
    {
        // マネージャーのシーンを読み込んだ直後、ReturnButton の Start より前に SetEvent する
        using var s = new Session(dir);
        bool returned = false;
        SingletonMonoBehaviour<ReturnButton>.Instance.SetEvent(() => returned = true);
        Do(s, "click ReturnButtonCanvas/ReturnButton");
        Assert.True(returned);
    }

    [Fact]
    public void FightersTakeTheirCentreOfMassOnEachEnable()
    {
        using var s = ToSettings();
        var player = GameData.PlayerObjct;
        var com = player.transform.Find("CenterOfMass");
        Assert.Equal((Vector2)com.localPosition, player.GetComponent<Rigidbody2D>().centerOfMass);
        com.localPosition = new Vector3(0.25f, -1f, 0f);
        GameData.SetPlayerActive(true);
        StubPlayer.Frame();
        Assert.Equal(new Vector2(0.25f, -1f), player.GetComponent<Rigidbody2D>().centerOfMass);
    }
}
