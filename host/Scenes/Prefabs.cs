// The prefabs that the scripts instantiate: the message box (Resources "Prefabs/MessageBox") and the name input.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the shared prefabs once and keeps them in static fields. The message box is also
    /// registered under a Resources path, so code that loads that path gets this instance. The name
    /// input is reached only through the NameInput field.
    /// </summary>
    public static class Prefabs
    {
        public static GameObject MessageBox;
        public static GameObject NameInput;

        public static void Register()
        {
            MessageBox = Make.Prefab(() =>
            {
                var root = Make.Go("MessageBox");
                var box = root.AddComponent<MessageBoxManager>();
                // The MessageBoxManager's text and its three buttons are bound by string field
                // name, and the buttons get no listeners here.
                Make.Set(box, "messageText", Make.Tmp(root, "Message"));
                Make.Set(box, "okButton", Make.Button(root, "OKButton", "OK"));
                Make.Set(box, "yesButton", Make.Button(root, "YesButton", "はい"));
                Make.Set(box, "noButton", Make.Button(root, "NoButton", "いいえ"));
                return root;
            });
            Resources.RegisterPrefab("Prefabs/MessageBox", MessageBox);

            // UserDataManager: 子の "InputField" と "OKButton" を探す
            NameInput = Make.Prefab(() =>
            {
                var root = Make.Go("NameInput");
                Make.Add<InputField>(root, "InputField");
                Make.Button(root, "OKButton", "OK");
                return root;
            });
        }
    }
}
