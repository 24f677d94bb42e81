// The services as the scene files hold them: GameScene's service objects, the shop's content, the HUD's timed sale and the
// settings' account row, the DailyBonus, RateUsWindow and GoogleFriends scenes that the game loads additively, and the trivia
// quiz's own scene.
using System;
using System.Linq;
using GALMEZA.Plugins.Advertise.Appodeal;
using GALMEZA.Plugins.Splunk;
using GALMEZA.Services.Push;
using GALMEZA.Services.Push.Additional;
using GALMEZA.StoreSale;
using GALMEZA.StoreSale.UI;
using GameUI.DailyBonus;
using GameUI.RateUs;
using GameUI.Shop;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// The scene's name, which Program's --scene check accepts and LoadQuiz both adds to the
        /// build and waits for in sceneLoaded.
        /// </summary>
        public const string Quiz = "Quiz";

        // ---- GameScene: push, rate us, crash reports, the balance download and its panel, remote config, store sales ----
        static void BuildServices(Func<string, GameObject> root)
        {
            // PushController gets its own root, and RemotePushListener is then put on that same
            // GameObject, reached through the returned component's gameObject.
            Add<RemotePushListener>(Add<PushController>(root("PushController")).gameObject);
            Add<RateUsManager>(root("RateUsManager"));
            Add<SplunkController>(root("SplunkController"));
            // The update panel is built in full before BalanceLoader exists, because the loader is
            // handed this panel as its _uiController.
            var panel = Add<UpdateDataUIController>(root("UpdateDataCanvas"));
            Add<Canvas>(panel.gameObject);
            Set(panel, "_title", Add<Text>(Make("Title", panel.transform)));
            Set(panel, "_message", Add<Text>(Make("Message", panel.transform)));
            Set(panel, "_progress", Add<Slider>(Make("Progress", panel.transform)));
            Set(panel, "_offlineState", Make("Offline", panel.transform));
            // The Offline child starts hidden, so only the title, message and progress bar show
            // until something turns it on.
            panel.transform.Find("Offline").gameObject.SetActive(false);
            Set(Add<BalanceLoader>(root("BalanceLoader")), "_uiController", panel);
            Add<FirebaseRemoteConfig>(root("FirebaseRemoteConfig"));
            Add<StoreSaleController>(root("StoreSaleController"));
        }

        /// <summary>The shop tab: its sections under their headers (the sale, remove ads, gold, crystals) in one scrolled content.</summary>
        static GameShopUIController Shop(GameObject go, Transform prefabs)
        {
            var shop = Add<GameShopUIController>(go);
            var content = Add<RectTransform>(Make("Content", go.transform));
            Set(shop, "_content", content);
            // Each header sits 400 units below the one before it, by its index: Sale at y 0, NoAds
            // at -400, Gold at -800 and Crystals at -1200.
            var headers = new[] { "Sale", "NoAds", "Gold", "Crystals" }.Select((name, i) =>
            {
                var header = Add<RectTransform>(Make(name, content));
                header.localPosition = new Vector3(0, -400 * i, 0);
                return header;
            }).ToArray();
            Set(shop, "_headers", headers);
            // Index 2 is the Gold header; this is the coins section that the HUD's timed sale
            // opens the shop at.
            shop.CoinsContentView = headers[2];
            // The product tile goes under the prefabs transform, not the shop's content, so it is
            // a template the shop copies rather than a visible tile.
            var product = Add<BillingItem>(Make("ProductTile", prefabs));
            foreach (var field in new[] { "nameText", "priceText", "description" }) Set(product, field, Add<Text>(Make(field, product.transform)));
            Set(product, "itemImage", Add<Image>(product.gameObject));
            Set(shop, "_productPrefab", product);

            // The Sale header holds three things: the first-launch banner with its timer, a hidden
            // SaleView, and a button whose BtnShow opens that view in the content.
            var banner = Add<ShopSaleUIController>(Make("FirstLaunchSale", headers[0]));
            Set(banner, "_timerText", Add<Text>(Make("Timer", banner.transform)));
            var saleView = Make("SaleView", headers[0]);
            saleView.SetActive(false);
            var sale = Add<ShowSaleButton>(Make("SaleButton", headers[0]));
            Set(sale, "_view", saleView);
            Set(sale, "_contentRoot", content);
            Set(sale, "_timer", Add<Text>(Make("Timer", sale.transform)));
            Add<Button>(sale.gameObject).onClick.AddListener(sale.BtnShow);

            // The remove-ads slot's own button only calls AskConfirm; the purchase answer comes
            // from the Yes and No children of Confirm, which call Unswer with true or false.
            var noAds = Add<BillingUISlot>(Make("RemoveAds", headers[1]));
            Add<NoAdsUIDisabler>(noAds.gameObject);
            noAds.Description = Add<Text>(Make("Description", noAds.transform));
            noAds.Price = Add<Text>(Make("Price", noAds.transform));
            Set(noAds, "_button", Add<Button>(noAds.gameObject));
            noAds.GetComponent<Button>().onClick.AddListener(noAds.AskConfirm);
            noAds._confirmButtons = Make("Confirm", noAds.transform);
            Click(noAds._confirmButtons.transform, "Yes", () => noAds.Unswer(true));
            Click(noAds._confirmButtons.transform, "No", () => noAds.Unswer(false));
            // Confirm stays hidden until AskConfirm is called, so the slot first shows only its
            // description and price.
            noAds._confirmButtons.SetActive(false);

            // Under the Crystals header, this button offers only rewarded video ads, and its
            // reward is soft currency.
            var watch = Add<AdvertiseCaller>(Make("WatchAd", headers[3]));
            Set(watch, "_avalible", new[] { AdvertiseTypes.REWARDED_VIDEO });
            Set(watch, "_reward", RewardTypes.Soft);
            Add<Button>(watch.gameObject).onClick.AddListener(watch.Call);
            return shop;
        }

        /// <summary>The HUD's timed sale button: it opens the bag, then the shop's tab, at the coins.</summary>
        static void TimedSale(Transform hud, Button bag, Button storeTab, GameShopUIController shop)
        {
            // The outer TimedSale object is given to the button as _buttonRoot, while the button
            // and its timer sit on a child.
            var root = Make("TimedSale", hud);
            var sale = Add<TimedSaleButton>(Make("SaleButton", root.transform));
            Set(sale, "_buttonRoot", root);
            Set(sale, "_backpackButton", bag);
            Set(sale, "_storeButton", storeTab);
            Set(sale, "_shopUIController", shop);
            Set(sale, "_timer", Add<Text>(Make("Timer", sale.transform)));
            Add<Button>(sale.gameObject).onClick.AddListener(sale.BtnShow);
        }

        /// <summary>The settings panel's account row: the player's name, the Play Games avatar, the store page, and rate us.</summary>
        static void Account(Transform settings)
        {
            var name = Add<PlayerNameManager>(Make("PlayerName", settings));
            name.InputField = Add<InputField>(name.gameObject);
            // The typed text is ignored here: Check reads the input field itself.
            name.InputField.onEndEdit.AddListener(text => name.Check(name.InputField));
            var avatar = Add<GPConnectionIndicator>(Make("Avatar", settings));
            avatar.iconPanel = Make("IconPanel", avatar.transform);
            avatar.icon = Add<Image>(Make("Icon", avatar.iconPanel.transform));
            var page = Add<OpenURLCaller>(Make("StorePage", settings));
            // The store link is built from the running app's identifier, so it points at whatever
            // identifier the build carries.
            Set(page, "url", "https://play.google.com/store/apps/details?id=" + Application.identifier);
            Add<Button>(page.gameObject).onClick.AddListener(page.OnClick);
            var rate = Add<RateUsUIListener>(Make("RateUs", settings));
            Add<Button>(rate.gameObject).onClick.AddListener(rate.Show);
        }

        // ---- DailyBonus: the week's seven days, Take and Close ----
        static void BuildDailyBonus(Scene scene)
        {
            // The root stays inactive while it is wired, and is moved into the additive scene
            // before activation, so its components wake only once every reference is set and they
            // are in that scene.
            var root = Make("DailyBonusCanvas", null);
            root.SetActive(false);
            Add<Canvas>(root);
            var bonus = Add<DailyBonusUIController>(root);
            // Seven day views, one for each value 1 to 7, named Day1 to Day7 in that order.
            Set(bonus, "_views", Enumerable.Range(1, 7).Select(day =>
            {
                var view = Add<DailyBonusContentView>(Make("Day" + day, root.transform));
                Set(view, "_recievedBG", Make("Recieved", view.transform));
                Set(view, "_recievedConfirmImage", Make("Check", view.transform));
                Set(view, "_costLabel", Add<Text>(Make("Cost", view.transform)));
                Set(view, "_titleLabel", Add<Text>(Make("Title", view.transform)));
                Set(view, "_slotIcon", Add<Image>(Make("Icon", view.transform)));
                return view;
            }).ToArray());
            // Click's result is given to the controller as a GameObject, so the controller holds
            // the Take and Close objects rather than their Button components.
            Set(bonus, "_buttonTake", Click(root.transform, "Take", bonus.Btn_recieve).gameObject);
            Set(bonus, "_buttonClose", Click(root.transform, "Close", bonus.Btn_close).gameObject);
            SceneManager.MoveGameObjectToScene(root, scene);
            root.SetActive(true);
        }

        // ---- RateUsWindow: Yes, No, Later ----
        static void BuildRateUsWindow(Scene scene)
        {
            var root = Make("RateUsCanvas", null);
            root.SetActive(false);
            Add<Canvas>(root);
            var window = Add<RateUsUIController>(root);
            Click(root.transform, "Yes", window.Btn_Yes);
            Click(root.transform, "No", window.Btn_No);
            Click(root.transform, "Later", window.Btn_Later);
            SceneManager.MoveGameObjectToScene(root, scene);
            root.SetActive(true);
        }

        // ---- GoogleFriends: the gift request, the requests inbox, Exit ----
        static void BuildGoogleFriends(Scene scene)
        {
            var root = Make("GoogleFriendsCanvas", null);
            root.SetActive(false);
            Add<Canvas>(root);
            var friends = Add<PlayServicesUIController>(root);
            Click(root.transform, "SendGift", friends.SendGiftRequest);
            Click(root.transform, "Inbox", friends.OpenInbox);
            Click(root.transform, "Exit", friends.Exit);
            SceneManager.MoveGameObjectToScene(root, scene);
            root.SetActive(true);
        }

        // ---- Quiz: the trivia quiz, a program of its own (Program's --scene Quiz) ----
        /// <summary>Names the quiz's scene in the build and loads it, in place of GameScene.</summary>
        public static void LoadQuiz()
        {
            SceneManager.AddToBuild(Quiz);
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> build = null;
            // The handler is declared null first so the lambda can refer to itself. It ignores
            // loads of other scenes, and it unhooks itself on the first Quiz load, so a later load
            // of Quiz does not build a second canvas.
            build = (scene, mode) => { if (scene.name != Quiz) return; SceneManager.sceneLoaded -= build; BuildQuiz(scene); };
            SceneManager.sceneLoaded += build;
            // The handler is hooked before LoadScene is called, so it is in place when the load
            // raises sceneLoaded.
            SceneManager.LoadScene(Quiz);
            // One frame is run here because Unity finishes a LoadScene on the next frame; the quiz
            // is then built before Program's loop starts.
            Engine.Frame();
        }

        static void BuildQuiz(Scene scene)
        {
            var root = Make("QuizCanvas", null);
            root.SetActive(false);
            Add<Canvas>(root);
            // The screens are indexed 0 for themes, 1 for the question list and 2 for a single
            // question; the Back buttons below step down one index.
            var screens = new[] { Make("Themes", root.transform), Make("Questions", root.transform), Make("Question", root.transform) };
            var ui = Add<GameInterface>(root);
            ui.Screens = screens;
            ui.background = Add<Image>(Make("Background", root.transform));
            Add<CategoryInterface>(screens[0]).ThemesRoot = Make("List", screens[0].transform).transform;
            Add<QuestionsInterface>(screens[1]).QuestionsRoot = Make("List", screens[1].transform).transform;
            Click(screens[1].transform, "Back", () => ui.SetActive(0));
            Click(screens[2].transform, "Back", () => ui.SetActive(1));
            var panel = Add<QuestionPanel>(screens[2]);
            panel.questionText = Add<Text>(Make("QuestionText", screens[2].transform));
            Click(screens[2].transform, "ShowAnswer", panel.ShowAnswer);
            Add<SmartPool>(Make("SmartPool", root.transform));
            // The question button template is made outside the quiz root and left inactive, so it
            // is never moved into the scene and QuestionManager copies it from there.
            var prefab = Make("QuestionButton", null);
            prefab.SetActive(false);
            var button = Add<QuestionButton>(prefab);
            Set(button, "_text", Add<Text>(prefab));
            Set(button, "_button", Add<Button>(prefab));
            Add<QuestionManager>(root).QuestionButtonPrefab = prefab;
            SceneManager.MoveGameObjectToScene(root, scene);
            root.SetActive(true);
        }
    }
}
