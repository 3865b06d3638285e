// The host's scenes, built in code in place of the editor's scene files: the objects the scripts look up by name,
// path, tag and layer, each with the components the scripts get from it and the fields the inspector would set.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Make;

namespace Host
{
    /// <summary>
    /// Each scene builder is registered by name for EngineLoop to call when that scene loads.
    /// Objects are named so the scripts' lookups by name and path find them.
    /// </summary>
    static class Scenes
    {
        public static void Register()
        {
            // Prefabs come first because the builders read Prefabs fields. A repeat call returns
            // at once.
            Prefabs.Register();
            // Assignment overwrites existing entries, so registering again leaves the same table.
            EngineLoop.scenes["Logo"] = Logo;
            EngineLoop.scenes["Title"] = Title;
            EngineLoop.scenes["Setting"] = Setting;
            EngineLoop.scenes["Credit"] = Credit;
            EngineLoop.scenes["Select"] = Select;
            EngineLoop.scenes["Game"] = Game;
            EngineLoop.scenes["Clear"] = Clear;
        }

        /// <summary>
        /// Every scene holds the audio player first; the first one keeps itself across loads and later ones remove
        /// themselves. Music clips (ZENDENIA_*, level*) last 8 s, their intros 2 s, sound effects half a second.
        /// </summary>
        static void Audio()
        {
            // Built first in every scene, tagged AudioPlayer, with the shared BasePlayer template.
            var audio = Obj("Audio", null);
            audio.tag = "AudioPlayer";
            var player = audio.AddComponent<AudioPlayer>().Set("basePlayer", Prefabs.BasePlayer);
            // Every non-public AudioClip field of AudioPlayer gets a blank clip named after the
            // field, whatever fields the class has.
            foreach (var f in typeof(AudioPlayer).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (f.FieldType != typeof(AudioClip)) continue;
                // Music is told by name prefix only, ZENDENIA or level.
                bool music = f.Name.StartsWith("ZENDENIA") || f.Name.StartsWith("level");
                // Music ending in "intro" lasts 2 seconds and other music 8. Everything else is
                // 0.5 seconds, including a non-music field ending in "intro".
                f.SetValue(player, Clip(f.Name, !music ? 0.5f : f.Name.EndsWith("intro") ? 2 : 8));
            }
        }

        static void Logo()
        {
            Audio();
            var logo = Obj("Logo", null, typeof(SpriteRenderer));
            // The logo starts fully transparent, with alpha 0; show prints it as alpha=0.
            Renderer(logo, "Logo").color = new Color(1, 1, 1, 0);
            logo.AddComponent<Logo>();
        }

        static void Title()
        {
            Audio();
            // The view sits on the canvas with the three buttons under it. The presenter is a
            // separate root object.
            var canvas = Ui("Canvas", null, typeof(Canvas), typeof(TitleView));
            foreach (var name in new[] { "StartButton", "SettingButton", "ExitButton" }) Button(name, canvas);
            Obj("Presenter", null, typeof(TitleScenePresenter));
        }

        static void Setting()
        {
            Audio();
            Obj("Presenter", null, typeof(SettingModel), typeof(SettingScenePresenter));
            var canvas = Ui("Canvas", null, typeof(Canvas), typeof(SettingView));
            foreach (var name in new[] { "BackTitleButton", "RefreshButton", "CreditButton", "LeftButton", "RightButton" }) Button(name, canvas);
            // The help button shows the shared HelpCanvas template, the same one the Select scene
            // uses.
            Button("HelpButton", canvas, typeof(HelpButton)).GetComponent<HelpButton>().Set("helpCanvas", Prefabs.HelpCanvas);
            Text("ResolutionText", canvas);
            // Each volume slider has an EventTrigger, which the slider command sends a pointer-up
            // to after setting the value.
            foreach (var name in new[] { "VolumeBGM", "VolumeSE" }) Ui(name, canvas, typeof(Slider), typeof(EventTrigger));

            var debugger = Ui("Debugger", null, typeof(DataChanger));
            var packs = new Dropdown[5];
            // Five dropdowns, Pack0Dropdown to Pack4Dropdown, in index order in the array given as
            // dropdownComponent.
            for (int i = 0; i < packs.Length; i++) packs[i] = Ui("Pack" + i + "Dropdown", debugger, typeof(Dropdown)).GetComponent<Dropdown>();
            var changer = debugger.GetComponent<DataChanger>().Set("controlPanel", debugger).Set("dropdownComponent", packs)
                .Set("StageNumber", Ui("OpenedPacksDropdown", debugger, typeof(Dropdown)).GetComponent<Dropdown>());
            // The ChangeButton's click is wired by code to PushChangeButotn, a name used as it
            // stands.
            Button("ChangeButton", debugger).GetComponent<Button>().onClick.AddListener(changer.PushChangeButotn);
        }

        static void Credit()
        {
            Audio();
            // The back button is a root object, with no canvas around it.
            Button("BackTitle", null);
            Obj("Presenter", null, typeof(CreditSceneView), typeof(CreditScenePresenter));
        }

        static void Clear()
        {
            Audio();
            var canvas = Ui("Canvas", null, typeof(Canvas));
            Text("ClearMessage", canvas);
            foreach (var name in new[] { "PlayerImage", "LeftCracker", "RightCracker" }) Ui(name, canvas, typeof(Image)).GetComponent<Image>().sprite = Sprite(name);
            // GameEnd gets the shared Messenger template.
            Obj("GameEnd", null, typeof(GameEnd)).GetComponent<GameEnd>().Set("messenger", Prefabs.Messenger);
        }

        static void Select()
        {
            Audio();
            // One object carries the model and both presenters. The select tutorial prefab is
            // handed to SelectScenePresenter.
            var presenter = Obj("Presenter", null, typeof(SelectModel), typeof(StageSelectPresenter), typeof(SelectScenePresenter));
            presenter.GetComponent<SelectScenePresenter>().Set("selectSceneTutorialManager", Prefabs.SelectTutorial);

            var canvas = Ui("Canvas", null, typeof(Canvas), typeof(StageSelectView));
            Text("PackName", canvas);
            foreach (var name in new[] { "BackTitleButton", "PrevPackButton", "NextPackButton" }) Button(name, canvas);
            Button("HelpButton", canvas, typeof(HelpButton)).GetComponent<HelpButton>().Set("helpCanvas", Prefabs.HelpCanvas);
            Ui("IndexLabelView", canvas, typeof(IndexLabelView)).GetComponent<IndexLabelView>()
                .Set("indexLabel", Sprite("indexLabel")).Set("currentIndexLabel", Sprite("currentIndexLabel")).Set("labelPref", Prefabs.IndexLabel);
            Ui("IndexPanel", canvas);
            // Builds the path Canvas/StagePanel/Viewport/Content.
            Ui("Content", Ui("Viewport", Ui("StagePanel", canvas)));

            // The scripts find the held blocks, the capture and load button, and the pack settings whichever tab is
            // chosen, so those stay in view; each tab switches a panel of its own.
            var tabs = Ui("Tabs", Ui("PackPanel", canvas), typeof(TabController));
            // Both label buttons go under Lables and both tab panels under Contents, beside the
            // panels that stay shown.
            var labels = Ui("Lables", tabs);
            var contents = Ui("Contents", tabs);
            Ui("HavingBlockList", contents);
            var capturePanel = Ui("CapturePanel", contents, typeof(Image), typeof(ScreenCaptureView));
            capturePanel.GetComponent<ScreenCaptureView>().Set("defaultCapture", Sprite("defaultCapture"));
            Button("LoadStageButton", capturePanel);
            var packSetting = Ui("PackSettingPanel", contents);
            Text("DeletePackText", packSetting);
            Ui("PackResetImage", packSetting, typeof(Image));
            var reset = Button("PackResetButton", packSetting);
            // Two tabs, blocks and stages, each a label button paired with its own content panel.
            tabs.GetComponent<TabController>().tabs = new[]
            {
                new TabController.Tab { label = Button("BlockTabLabel", labels).GetComponent<Button>(), content = Ui("BlockTab", contents) },
                new TabController.Tab { label = Button("StageTabLabel", labels).GetComponent<Button>(), content = Ui("StageTab", contents) },
            };

            // The view and the presenter share the same StageButton template. The presenter also
            // gets this scene's capture panel and reset button.
            canvas.GetComponent<StageSelectView>().Set("objectInfoPanel", Prefabs.ObjectInfoPanel).Set("stageButton", Prefabs.StageButton)
                .Set("screenCaptureView", capturePanel.GetComponent<ScreenCaptureView>());
            presenter.GetComponent<StageSelectPresenter>().Set("stageButton", Prefabs.StageButton).Set("capturePanel", capturePanel)
                .Set("messenger", Prefabs.Messenger).Set("packResetButton", reset).Set("refleshCanvas", Prefabs.RefleshCanvas);
        }

        static void Game()
        {
            Audio();
            // The only scene built here with an EventSystem object.
            Obj("EventSystem", null, typeof(EventSystem));
            // Tagged MainCamera so Camera.main finds it; ToScreen needs this for click, down and
            // drag.
            var camera = Obj("MainCamera", null, typeof(Camera), typeof(GameSceneCamera));
            camera.tag = "MainCamera";

            // One object carries all eight game scripts.
            var manager = Obj("GameManager", null, typeof(GameModel), typeof(ZENDENIA.Core.Model.PlayModel), typeof(MapView), typeof(GameSceneView),
                typeof(GameScenePresenter), typeof(GameController), typeof(ClearPanelPresenter), typeof(ScreenCapturePresenter));
            // messenger is set as a plain field here, not by name through Set.
            manager.GetComponent<GameModel>().messenger = Prefabs.Messenger;
            manager.GetComponent<MapView>().Set("blockMaterial", Prefabs.BlockMaterial).Set("gridLine", Prefabs.GridLine).Set("starPref", Prefabs.Star);
            manager.GetComponent<ScreenCapturePresenter>().Set("renderTexture", Prefabs.Capture);

            // The miss effect's animation calls the view's OnNext when it ends.
            var effector = Ui("ScreenEffector", null, typeof(Image), typeof(Animator), typeof(ScreenEffectorView));
            // A one-second clip with its single event at time 1, the clip's end.
            var fade = new AnimationClip { name = "fade_out-in", length = 1 };
            fade.AddEvent(new AnimationEvent { time = 1, functionName = "OnNext" });
            effector.GetComponent<Animator>().clips = new[] { fade };
            var playMode = Obj("PlayModePresenter", null, typeof(PlayModePresenter));
            playMode.GetComponent<PlayModePresenter>().Set("effectorView", effector.GetComponent<ScreenEffectorView>());
            // The play-mode object starts inactive. Find by name skips it until it is activated;
            // GameScenePresenter holds it directly.
            playMode.SetActive(false);
            manager.GetComponent<GameScenePresenter>().Set("playModePresenterObj", playMode).Set("gameSceneTutorialObj", Prefabs.GameTutorial);

            // Builds the empty parent path Stage/Blocks.
            Obj("Blocks", Obj("Stage", null));
            Ui("Grid", null);

            var main = Ui("MainCanvas", null, typeof(EditUIPresenter));
            main.GetComponent<EditUIPresenter>().Set("saveCanvas", Prefabs.SaveCanvas);
            var basic = Ui("BasicButtonGroup", main);
            foreach (var name in new[] { "PlayButton", "StageSelectButton", "DeleteButton", "UndoButton", "DeleteAllButton" }) Button(name, basic);
            // CheckMark is added under the DeleteButton created just above, found by
            // transform.Find.
            Ui("CheckMark", basic.transform.Find("DeleteButton").gameObject, typeof(Image));
            var group = Ui("BlockSelectButtonGroup", main, typeof(BlockSelectButtonGroup));
            var direction = Ui("BlockDirectionPanel", main, typeof(BlockDirectionView));
            // Four direction buttons, BlockSelectButton0 to BlockSelectButton3, under the
            // direction panel.
            for (int i = 0; i < 4; i++) Button("BlockSelectButton" + i, direction, typeof(BlockSelectButton));
            // The group gets the TypeButton template and the direction view; blockDirrectionView
            // is used as it stands.
            group.GetComponent<BlockSelectButtonGroup>().Set("TypeButton", Prefabs.TypeButton).Set("blockDirrectionView", direction.GetComponent<BlockDirectionView>());

            var sub = Ui("SubCanvas", null);
            Button("EditButton", sub, typeof(EditButtonView));
            var clear = Ui("ClearPanel", sub, typeof(ClearPanelView));
            clear.GetComponent<ClearPanelView>().Set("imgPref", Prefabs.ClearImage);
            foreach (var name in new[] { "MenuButton", "NextStageButton", "RetryButton" }) Button(name, clear);
            Text("Title", clear);
            Text("AddedBlocksLabel", clear);
            Ui("BlockImages", clear);
            var unlocked = Ui("UnlockedPanel", sub, typeof(UnlockedPanelView));
            Text("Label", unlocked);
            Button("OkButton", unlocked);
            Text("NextPackText", unlocked);

            // The capture camera is untagged, so Camera.main still finds the MainCamera object.
            Obj("CaptureCamera", Ui("RenderCanvas", null, typeof(Canvas)), typeof(Camera));
        }
    }
}
