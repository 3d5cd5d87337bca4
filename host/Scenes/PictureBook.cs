// 09_PictureBook: the character list and ticket list, region jumps and the profile card (PictureBook, TurnThePage).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the 09_PictureBook scene graph in code: a root carrying the initializer and the
    /// PictureBook component, then a canvas SafeArea with the character and ticket scroll views,
    /// region tabs and the profile card. Each piece is handed to the PictureBook through a string
    /// field name or a public field, so the component gets its references the way a scene made in
    /// the editor would give them. The node prefabs are built by factory delegates, and their child
    /// names and order are what the book looks up.
    /// </summary>
    public static class PictureBookScene
    {
        /// <summary>
        /// regions and regionNames are parallel arrays. The same index picks a tab's label, its
        /// click argument and its info frame sprite, so both arrays must keep the same length and
        /// order.
        /// </summary>
        static readonly string[] regions = { "hokkaido", "touhoku", "kantou", "tyubu", "kansai", "tyugoku", "shikoku", "kyushu" };
        static readonly string[] regionNames = { "北海道", "東北", "関東", "中部", "近畿", "中国", "四国", "九州" };

        public static void Build()
        {
            var root = Make.Go("PictureBook");
            root.AddComponent<Initialize_09_PictureBook>();
            var book = root.AddComponent<PictureBook>();
            var safeArea = Make.Go("SafeArea", Make.Go("Canvas"));
            // Field names here are plain strings, so the compiler does not catch a field renamed
            // in PictureBook.
            Make.Set(book, "BackGroundBookImage", Make.Image(safeArea, "BackGroundBook", Make.Blank("book_back")));

            // キャラクターの一覧 (4列、ノードはコードが複製して並べる)
            var characterView = Make.Go("CharacterScrollView", safeArea);
            book.scrollRect = characterView.AddComponent<ScrollRect>();
            Make.Set(book, "scrollView_Character", characterView);
            Make.Set(book, "nodeParent_Character", Make.Go("Content", Make.Go("Viewport", characterView)));
            Make.Set(book, "nodePrefab_Character", Make.Prefab(() =>
            {
                var node = Make.Button(null, "CharacterNode", null).gameObject;
                Make.Image(node, "Fream");
                Make.Image(node, "Back", Make.Blank("list_back"));
                Make.Image(node, "Image");
                Make.Tmp(node, "Text");
                return node;
            }));

            // チケットの一覧 (47県)
            var ticketView = Make.Go("TicketScrollView", safeArea, false);
            ticketView.AddComponent<ScrollRect>();
            Make.Set(book, "scrollView_Ticket", ticketView);
            Make.Set(book, "nodeParent_Ticket", Make.Go("Content", Make.Go("Viewport", ticketView)));
            Make.Set(book, "nodePrefab_Ticket", Make.Prefab(() =>
            {
                var node = Make.Go("TicketNode");
                Make.Image(node, "TicketImage");
                Make.Tmp(node, "Text");
                return node;
            }));

            // 地方ボタン・チケット・すべて取得
            var tabs = Make.Go("Regions", safeArea);
            for (int i = 0; i < regions.Length; i++)
                Make.Button<int>(tabs, "Region" + i, regionNames[i], book.RegionButtonOnClick, i);
            Make.Button(safeArea, "TicketButton", "チケット", book.TicketButtonOnClick);
            Make.Button(safeArea, "GetAllButton", "すべて取得", book.GetAllButtonOnClick);

            book.GetCharaBack = Make.Blank("list_back_get");
            book.RegionFreamHokkaido = Make.Blank("fream_hokkaido");
            book.RegionFreamTouhoku = Make.Blank("fream_touhoku");
            book.RegionFreamKantou = Make.Blank("fream_kantou");
            book.RegionFreamTyubu = Make.Blank("fream_tyubu");
            book.RegionFreamKansai = Make.Blank("fream_kansai");
            book.RegionFreamTyugoku = Make.Blank("fream_tyugoku");
            book.RegionFreamShikoku = Make.Blank("fream_shikoku");
            book.RegionFreamKyushu = Make.Blank("fream_kyushu");
            // InfoRegionFream is written by index, not appended to, so the book must already hold
            // an array with at least regions.Length (8) slots.
            for (int i = 0; i < regions.Length; i++) book.InfoRegionFream[i] = Make.Blank("info_" + regions[i]);

            // プロフィールカード (左右のスワイプでページをめくる)
            var disp = Make.Go("CharaDisp", safeArea);
            disp.AddComponent<Image>();
            // TurnThePage is given the book reference so that swipes on the card can reach the
            // book.
            disp.AddComponent<TurnThePage>().pictureBook = book;
            book.charaDisp = disp;
            Make.Image(disp, "Image");
            Make.Tmp(disp, "NameText");
            Make.Tmp(disp, "PrefectureText");
            Make.Tmp(disp, "CityText");
            Make.Tmp(disp, "ApprovalNumberText");
            var description = Make.Go("Scroll View", disp);
            description.AddComponent<ScrollRect>();
            Make.Tmp(Make.Go("Viewport", description), "Content");
            foreach (var mark in new[] { "una", "ieyasu", "naotora" }) Make.Image(disp, mark, Make.Blank("mark_" + mark));
            Make.Button(disp, "CloseButton", "とじる", book.CloseCharacterButtonOnClick);
            Make.Button(disp, "LinkButton", "リンク", book.LinkButtonOnClick);
            Make.Set(book, "movingButton", Make.Button(disp, "MovingButton", "このキャラにする"));
        }
    }
}
