/*
 * Starts the player's scene, drives it and asserts what the shared shell shows: the startup state,
 * the white-label palette and name, the state machine and its listeners, tabs, tooltip, loading
 * throbber, save toast and warning window. Each test calls Start, then steps the scene with Do
 * scripts made of wait, click, mouse and call lines. Colours are compared as #RRGGBBAA strings
 * from Scene.Hex. Some tests edit the stored config, the API address or the white-label URL before
 * Start, because the palette and name are read during startup.
 */
using System;
using System.Text.Json.Nodes;
using DORRATEC;
using Newtonsoft.Json;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VSBCommon.Remote.Types;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The start, the states and the shell that every screen uses, run in the player's scene.</summary>
    public class ShellTests : SceneTest
    {
        /// <summary>
        /// Looks up a palette colour by its (category, name) key and formats it as #RRGGBBAA, so
        /// every assertion compares plain strings.
        /// </summary>
        static string Palette(string category, string name) => Scene.Hex(WhiteLabelConfig.GetColor((category, name)));

        [Fact]
        public void StartLoadsTheConfigPaletteOverTheDefaultOneThenShowsLogin()
        {
            // The stored config is edited before Start so that startup reads the changed palette.
            // Removing "status" makes that group fall back to the default palette, which the error
            // assertion below checks.
            var palette = (JsonObject)Store.WhiteLabel["configs"][0]["theme"]["palette"];
            palette["primary"]["main"] = "#123456";
            palette["secondary"]["main"] = "rgba(242, 140, 40, 0.6)";
            palette.Remove("status");

            // rgb channels go 0-255, alpha 0-1, read alike under a comma-decimal culture.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so an alpha of "0.6" must still parse as 0.6
            // here.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            Start();
            // The colour is read while the culture is still switched, and the culture is restored
            // before any assertion can throw.
            string secondary = Palette("secondary", "main");
            System.Globalization.CultureInfo.CurrentCulture = culture;

            Assert.Equal("Login", State);
            Assert.Equal("#123456FF", Palette("primary", "main"));
            // rgba(242, 140, 40, 0.6) gives F2 8C 28 for the channels, and 0.6 × 255 = 153 gives
            // the 99 alpha.
            Assert.Equal("#F28C2899", secondary);
            Assert.Equal("#D93025FF", Palette("status", "error"));
            // The first tab's image takes the config's primary colour at startup.
            Assert.Equal("#123456FF", Scene.Hex(Get<Image>("UITabsManager/RoomTemplates/tabImage").color));
            Assert.False(Scene.Find("LoadingScreenController").activeSelf);
        }

        [Fact]
        public void WithoutTheApiTheDefaultPaletteServesAndTheCheckerReportsNoConnection()
        {
            // Points the API at a local address where no API is expected to answer, so startup has
            // to fall back to the bundled palette.
            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:9");
            Start();

            Assert.Equal("Login", State);
            Assert.Equal("#0077ADFF", Palette("primary", "main"));
            // Without a config title, the name passes through unchanged.
            Assert.Equal("VSB settings", WhiteLabelConfig.SetWhiteLabelName("VSB settings"));
            ConnectivityChecker.Instance.CheckInternetConnection();
            Assert.False(ConnectivityChecker.Instance.isConnected);
            // Restoring the real address shows that the checker recovers on its next check.
            Environment.SetEnvironmentVariable("API_BASE_URL", BaseUrl);
            ConnectivityChecker.Instance.CheckInternetConnection();
            Assert.True(ConnectivityChecker.Instance.isConnected);
        }

        [Fact]
        public void StateChangerMovesTheAnimatorWhileListenersAndTransitionsFollow()
        {
            Start();
            var changer = Scene.Find("StateManager").GetComponent<StateChanger>();
            var tabs = Get<CanvasGroup>("UITabsManager");

            // "wait 0" lets one frame pass so the animator applies the trigger before State is
            // read.
            changer.EnterStateTrigger("InitializeRoomEdit3D");
            Do("wait 0");
            Assert.Equal("InitializeRoomEdit3D", State);
            Assert.True(Scene.Find("LoadingScreenController").activeSelf);

            changer.EnterStateTrigger("RoomEdit3D");
            // After 0.05 s the tab bar is partway through its fade and takes no input. After a
            // further 0.6 s it is opaque and interactive.
            Do("wait 0.05");
            Assert.True(StateManager.Instance.isCurrentState(VSBState.RoomEdit3D));
            Assert.False(Scene.Find("LoadingScreenController").activeSelf);
            Assert.InRange(tabs.alpha, 0.01f, 0.99f);
            Assert.False(tabs.interactable);
            Do("wait 0.6");
            Assert.Equal(1f, tabs.alpha);
            Assert.True(tabs.interactable);

            // The settings menu is a bool state, not a trigger. It hides the main tabs and shows
            // the settings tabs.
            changer.EnableStateBool("UserSettingsMenu");
            Do("wait 0.6");
            Assert.Equal("UserSettingsMenu", State);
            Assert.Equal(0f, tabs.alpha);
            Assert.Equal(1f, Get<CanvasGroup>("UISettingsTabManager").alpha);

            changer.DisableStateBool("UserSettingsMenu");
            // With the bool cleared, an unknown trigger leaves the machine in Init.
            changer.EnterStateTrigger("NoSuchState");
            Do("wait 0");
            Assert.Equal("Init", State);
        }

        [Fact]
        public void ListenersMadeAfterStartHearTheStatesOnceRefreshed()
        {
            Start();
            // The listener is created after Start, so the first SpecSelection entry does not reach
            // it.
            var listener = new GameObject("Late").AddComponent<StateListener>();
            listener.State.Add(VSBState.SpecSelection);
            listener.OnStateEnter = new UnityEngine.Events.UnityEvent();
            listener.OnStateExit = new UnityEngine.Events.UnityEvent();
            int entered = 0;
            listener.OnStateEnter.AddListener(() => entered++);

            Do("call StateManager.EnterStateTrigger SpecSelection");
            Assert.Equal(0, entered);
            StateManager.Instance.RefreshMissingExitSubs();
            // Refreshing twice still yields a single call per entry, so a repeated refresh adds no
            // duplicate subscription.
            StateManager.Instance.RefreshMissingExitSubs();
            // Going through Login first makes SpecSelection a fresh entry.
            Do("call StateManager.EnterStateTrigger Login\ncall StateManager.EnterStateTrigger SpecSelection");
            Assert.Equal(1, entered);

            UnityEngine.Object.Destroy(listener.gameObject);
            // Destroy takes effect at the end of the frame, so the refresh runs only after one
            // frame has passed.
            Do("wait 0");
            StateManager.Instance.RefreshMissingExitSubs();
            Do("call StateManager.EnterStateTrigger Login\ncall StateManager.EnterStateTrigger SpecSelection");
            Assert.Equal(1, entered);
        }

        [Fact]
        public void ClickedTabBringsItsPanelToTheFrontInTheActiveColours()
        {
            Start();
            string active = Palette("primary", "main"), inactive = Palette("neutral", "medium");
            Do("click UITabsManager/MySpec");
            Assert.Equal(active, Scene.Hex(Get<Image>("UITabsManager/RoomTemplates/tabImage").color));

            // For each case: enter the state, wait out the fade, then click the tab. The clicked
            // tab's panel must become the last child of Panels, so it draws in front. Its graphic
            // must turn primary, while the other tab's graphic turns neutral medium.
            foreach (var (state, tab, other, image) in new[]
            {
                ("RoomEdit2D", "UITabsManager/MySpec", "UITabsManager/RoomTemplates", "iconImage"),
                ("RoomEdit2D", "UIRoomTabsManager/RoomDecor", "UIRoomTabsManager/CreateRoom", "tabIcon"),
                ("RoomEdit3D", "UIDownloadTabsManager/Revit", "UIDownloadTabsManager/Gallery", "title"),
                ("UserSettingsMenu", "UISettingsTabManager/2", "UISettingsTabManager/0", "iconImage"),
            })
            {
                Do($"call StateManager.EnterStateTrigger {state}\nwait 0.6\nclick {tab}");
                Transform clicked = Scene.Find(tab).transform, panels = clicked.parent.Find("Panels");
                Assert.Equal(clicked.name, panels.GetChild(panels.childCount - 1).name);
                Assert.Equal(active, Scene.Hex(clicked.Find(image).GetComponent<Graphic>().color));
                Assert.Equal(inactive, Scene.Hex(Scene.Find(other).transform.Find(image).GetComponent<Graphic>().color));
            }
            // Settings tabs also switch a bar image, on for the clicked tab and off for the other.
            Assert.True(Scene.Find("UISettingsTabManager/2/barImage").activeSelf);
            Assert.False(Scene.Find("UISettingsTabManager/0/barImage").activeSelf);
        }

        [Fact]
        public void TooltipShowsAfterItsDelayAndHidesOnExitOrWhenTheMouseMoves()
        {
            Start();
            // The mouse rests on MySpec at x 1200. After 0.5 s the tooltip has not yet appeared.
            Do("call StateManager.EnterStateTrigger RoomEdit3D\nwait 0.5\nmouse 1200 500 UITabsManager/MySpec\nwait 0.5");
            GameObject tooltip = Scene.Find("UITooltip");
            Assert.False(tooltip.activeSelf);

            // By 1.1 s of hovering the tooltip shows the tab name.
            Do("wait 0.6");
            Assert.True(tooltip.activeSelf);
            Assert.Equal("MySpec", tooltip.GetComponentInChildren<TMP_Text>().text);
            // At x 1200 the tooltip is pivoted at its bottom-right corner and its content is
            // right-aligned.
            Assert.Equal(new Vector2(1, 0), tooltip.GetComponent<RectTransform>().pivot);
            Assert.Equal(TextAnchor.MiddleRight, tooltip.GetComponent<HorizontalLayoutGroup>().childAlignment);

            // A move with no target under the mouse hides the tooltip within 0.4 s.
            Do("mouse 1200 500\nwait 0.4");
            Assert.False(tooltip.activeSelf);

            Do("mouse 300 500 UITabsManager/MySpec\nwait 1.1");
            Assert.True(tooltip.activeSelf);
            // A 40-pixel move, even over the same tab, also hides it.
            Do("mouse 340 500 UITabsManager/MySpec\nwait 0.4");
            Assert.False(tooltip.activeSelf);

            // Leaving ProductCatalog after 0.5 s, before the delay runs out, cancels the pending
            // show.
            Do("mouse 300 500 UITabsManager/ProductCatalog\nwait 0.5\nmouse 300 500\nwait 1");
            Assert.False(tooltip.activeSelf);
        }

        [Fact]
        public void ThrobberSpinsOnlyWhileTheLoadingScreenShows()
        {
            Start();
            Transform throbber = Scene.Find("LoadingScreenController/throbberTransform").transform;
            // The throbber's z angle must change while the loading screen of
            // InitializeDrawingEditor is up.
            Do("call StateManager.EnterStateTrigger InitializeDrawingEditor\nwait 0.05");
            float before = throbber.localEulerAngles.z;
            Do("wait 0.3");
            Assert.NotEqual(before, throbber.localEulerAngles.z);

            Do("call StateManager.EnterStateTrigger DrawingEditor");
            // The angle is read right after leaving the loading state, and it must stay fixed over
            // the next 0.3 s.
            float stopped = throbber.localEulerAngles.z;
            Do("wait 0.3");
            Assert.Equal(stopped, throbber.localEulerAngles.z);
        }

        [Fact]
        public void SaveToastFlashesTheButtonAndFadesThePopupInAndOut()
        {
            Start();
            var effects = Scene.Get<UISaveEffects>();
            var button = effects.saveImage.GetComponent<Button>();

            // The button is disabled at once. At 0.5 s the image has reached endColor. At 0.9 s
            // the popup is fully visible.
            Do("call UISaveEffects.SaveEffect");
            Assert.False(button.interactable);
            Do("wait 0.5");
            Assert.Equal(Scene.Hex(effects.endColor.color), Scene.Hex(effects.saveImage.color));
            Do("wait 0.4");
            Assert.Equal(1f, effects.popup.alpha);
            // At 2.9 s the button is usable again and the image is back to white. At 5.4 s the
            // popup has faded out.
            Do("wait 2");
            Assert.True(button.interactable);
            Assert.Equal("#FFFFFFFF", Scene.Hex(effects.saveImage.color));
            Do("wait 2.5");
            Assert.Equal(0f, effects.popup.alpha);
        }

        [Fact]
        public void WarningWindowFormsShareOneWindowWhoseButtonsFireTheCallbacks()
        {
            Start();
            // UIManager's warningPopUp is the scene's only UIWarningWindow, so every Init form
            // reuses it.
            UIWarningWindow window = UIManager.Instance.warningPopUp;
            Assert.Same(Scene.Get<UIWarningWindow>(), window);
            string fired = "";
            window.OnWarningWindowContinue = () => fired += "continue ";
            window.OnWarningWindowClosed = () => fired += "closed ";

            window.gameObject.SetActive(true);
            // The three-argument form uses the centred title. Continue fires its own callback,
            // then the closed callback, and hides the window.
            window.Init("Loading Office", "Overwrite the room?", "Continue");
            Assert.Equal("Loading Office", window.CenterTitle.text);
            Assert.Equal("Continue", window.ContinueButtonText.text);
            Do("click UIWarningWindow/ContinueButton");
            Assert.Equal("continue closed ", fired);
            Assert.False(window.gameObject.activeSelf);

            fired = "";
            window.gameObject.SetActive(true);
            window.Init("Coming Soon!", "Not yet.");
            // The two-argument form centres Cancel at x 0. Cancel fires only the closed callback.
            Assert.Equal(0f, window.CancelButton.transform.localPosition.x);
            Do("click UIWarningWindow/CancelButton");
            Assert.Equal("closed ", fired);

            fired = "";
            window.gameObject.SetActive(true);
            // With allowCancel false, the left-aligned title is used and Cancel is hidden. The
            // lose-data action runs between continue and closed.
            window.Init(title: "Caution", warningMsgBody: "Assets may be missing.", continueButtonMsg: "Continue", allowCancel: false, yesLoseDataAction: () => fired += "lose ");
            Assert.Equal("Caution", window.LeftAlignedTitle.text);
            Assert.False(window.CancelButton.gameObject.activeSelf);
            Do("click UIWarningWindow/ContinueButton");
            Assert.Equal("continue lose closed ", fired);
        }

        [Fact]
        public void ColourOverridesRecolourTheButtonsWhenThePaletteIsPopulated()
        {
            // The white-label URL is set before Start so that config's palette drives the button
            // colour overrides.
            Scene.Get<VsbApplication>().whiteLabelUrl = "https://acme.example.com";
            Start();
            ColorBlock tab = Get<Button>("UITabsManager/MySpec").colors;
            Assert.Equal("#6A1B9AFF", Scene.Hex(tab.normalColor));
            Assert.Equal("#9C4DCCFF", Scene.Hex(tab.highlightedColor));

            UIManager.Instance.warningPopUp.gameObject.SetActive(true);
            ColorBlock cont = Get<Button>("UIWarningWindow/ContinueButton").colors;
            Assert.Equal("#6A1B9AFF", Scene.Hex(cont.normalColor));
            // The overrides reach a window that is activated only after startup, including its
            // disabled colour.
            Assert.Equal("#9AA1AB80", Scene.Hex(cont.disabledColor));

            // Repopulating from the DefaultPalette resource with a null first argument recolours
            // the buttons to the default primary, in both the tab bar and the open warning window.
            var fallback = JsonConvert.DeserializeObject<ColorPaletteResult>(Resources.Load<TextAsset>("DefaultPalette").text);
            WhiteLabelConfig.PopulateColorPalette(null, fallback);
            Assert.Equal("#0077ADFF", Scene.Hex(Get<Button>("UITabsManager/MySpec").colors.normalColor));
            Assert.Equal("#0077ADFF", Scene.Hex(Get<Button>("UIWarningWindow/CancelButton").colors.normalColor));
        }

        [Fact]
        public void WhiteLabelNameReplacesTheProductNamesWithTheConfigTitle()
        {
            // A trailing slash on the URL still resolves the same config.
            Scene.Get<VsbApplication>().whiteLabelUrl = "https://acme.example.com/";
            Start();
            // Both the full product name and "VSB" are replaced by the config title.
            Assert.Equal("Welcome to Acme Spec Builder!", WhiteLabelConfig.SetWhiteLabelName("Welcome to Visual Spec Builder!"));
            Assert.Equal("Acme Spec Builder settings", WhiteLabelConfig.SetWhiteLabelName("VSB settings"));
        }
    }
}
