using UI.Abstract;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Holds the shop panel; targetGroup names the group it opens at.
    /// </summary>
    public class ShopScreen : Screen<ShopScreen>
    {
        public static string targetGroup;

        [SerializeField]
        private NavigationPanel navPanel;

        public static void Load(string group)
        {
            targetGroup = group;
            ScreenManager.Instance.Load("ShopScene");
        }

        public void OnBackClick()
        {
            navPanel.Exit();
            MainScreen.Load();
        }
    }
}
