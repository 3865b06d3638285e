// The host's prefabs, built in code in place of the editor's prefab files: the ones Resources.Load asks for and
// the ones the scripts' serialized fields hold. Art and sound are blank placeholders named after their field.
using System;
using UnityEngine;
using UnityEngine.UI;
using ZENDENIA.Block.Box;
using ZENDENIA.Block.Laser;
using ZENDENIA.Tutorial.SelectScene;
using static Host.Make;

namespace Host
{
    /// <summary>
    /// Every prefab is built once by Register. The templates the scenes wire into fields are held
    /// here, and the blocks and stage objects go to Resources under the paths it is asked for.
    /// </summary>
    static class Prefabs
    {
        /// <summary>
        /// Layer indices looked up by name. The masks below shift 1 by these indices.
        /// </summary>
        public static readonly int Blocks = LayerMask.NameToLayer("Blocks"), Appearable = LayerMask.NameToLayer("Blocks/Appearable"),
            Pierceable = LayerMask.NameToLayer("Blocks/Pierceable"), LaserLayer = LayerMask.NameToLayer("Blocks/Laser"),
            CheckAndGoal = LayerMask.NameToLayer("Check and Goal"), PlayerLayer = LayerMask.NameToLayer("Player"),
            IgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
        /// <summary>
        /// A bitmask of the Blocks and Appearable layers. If they were layers 8 and 9 the mask
        /// would be 256|512 = 768. The player uses it to tell ground, and fans use it with the
        /// Player layer added.
        /// </summary>
        static readonly int Ground = (1 << Blocks) | (1 << Appearable);

        /// <summary>
        /// Set by Register. Scenes read them, so Register has to run before any scene is built,
        /// which Scenes.Register does.
        /// </summary>
        public static GameObject Messenger, BasePlayer, TypeButton, Star, GridLine, SaveCanvas, GameTutorial, ClearImage,
            SelectTutorial, StageButton, ObjectInfoPanel, IndexLabel, HelpCanvas, RefleshCanvas;
        public static PhysicsMaterial2D BlockMaterial;
        public static RenderTexture Capture;
        static bool registered;

        public static void Register()
        {
            // The flag is set before building, so a second call, even one reached during the
            // build, returns at once.
            if (registered) return;
            registered = true;
            // buildingAssets is true for the whole build and is cleared in finally, even when a
            // build step throws.
            EngineLoop.buildingAssets = true;
            try
            {
                // BasePlayer is built first among these. Scenes.Audio wires it into every scene's
                // audio player.
                BasePlayer = Obj("BasePlayer", null, typeof(AudioSource));
                Messenger = Obj("Messenger", null, typeof(Message));
                BlockMaterial = new PhysicsMaterial2D { name = "blockMaterial" };
                // The capture target, 2048 by 1024 with a 24-bit depth buffer. The Game scene's
                // ScreenCapturePresenter gets it as renderTexture.
                Capture = new RenderTexture(2048, 1024, 24) { name = "renderTexture" };
                // SelectPrefabs builds HelpCanvas, which the Setting and Select scenes hand to
                // their help buttons.
                StageObjects();
                BlockPrefabs();
                GamePrefabs();
                SelectPrefabs();
            }
            finally { EngineLoop.buildingAssets = false; }
        }

        static void StageObjects()
        {
            // The player has a kinematic body, so it moves only by script and the host's move
            // command, not by gravity.
            var player = Obj("Player", null, typeof(Rigidbody2D), typeof(Animator));
            player.tag = "Player";
            player.layer = PlayerLayer;
            Renderer(player, "Player");
            Box(player, 0.6f, 0.6f);
            player.GetComponent<Rigidbody2D>().isKinematic = true;
            player.AddComponent<PlayerModel>();
            player.AddComponent<PlayerView>();
            // The ground and can-jump layers both get the Ground mask, so any Blocks or Appearable
            // block counts for standing and jumping.
            player.AddComponent<PlayerPresenter>().Set("groundLayer", (LayerMask)Ground).Set("canJumpLayer", (LayerMask)Ground);
            // A smaller inner box on Ignore Raycast, half the outer box's size, sits inside the
            // 0.6 box.
            Box(Obj("Inner", player), 0.3f, 0.3f).gameObject.layer = IgnoreRaycast;
            Resources.Register("Player", player);

            var checkPoint = Obj("CheckPoint", null, typeof(SpriteRenderer));
            checkPoint.tag = "CheckPoint";
            checkPoint.layer = CheckAndGoal;
            Renderer(checkPoint, "CheckPoint");
            // A diamond with corners 0.4 from the centre along each axis.
            checkPoint.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(0, -0.4f), new Vector2(0.4f, 0), new Vector2(0, 0.4f), new Vector2(-0.4f, 0) };
            checkPoint.AddComponent<CheckPoint>();
            Resources.Register("Block/CheckPoint", checkPoint);

            var goal = Obj("GoalObject", null);
            goal.tag = "Goal";
            goal.layer = CheckAndGoal;
            Renderer(goal, "c_deactive");
            Box(goal, 0.8f, 0.8f);
            goal.AddComponent<GoalObject>().Sprites();
            Resources.Register("Block/GoalObject", goal);
        }

        /// <summary>
        /// The object is named after the last path segment, and the renderer after that name.
        /// "Laser/LaserBlockU" gives an object LaserBlockU registered as "Block/Laser/LaserBlockU".
        /// The default 1x1 box is added only when solid.
        /// </summary>
        static GameObject Block(string path, int layer, Type script, bool solid = true)
        {
            var go = Obj(path.Substring(path.LastIndexOf('/') + 1), null);
            go.layer = layer;
            Renderer(go, go.name);
            if (solid) Box(go, 1, 1);
            ((Component)go.AddComponent(script)).Sprites();
            Resources.Register("Block/" + path, go);
            return go;
        }

        /// <summary>
        /// The child sits at the given offset on Ignore Raycast with its own box, and its scripts
        /// go on the child, not the block.
        /// </summary>
        static GameObject Part(GameObject parent, string name, float x, float y, float width, float height, params Type[] scripts)
        {
            var part = Obj(name, parent, scripts).At(x, y);
            part.layer = IgnoreRaycast;
            Box(part, width, height);
            return part;
        }

        static void BlockPrefabs()
        {
            Block("BLUEBlock", Blocks, typeof(BlockBehaviour));
            Block("REDBlock", Blocks, typeof(BlockBehaviour));
            // Half blocks skip the full box. The top half gets a 1x0.5 box centred 0.25 up,
            // spanning y 0 to 0.5. The bottom half spans -0.5 to 0.
            Box(Block("HalfBlock/HalfTopBlock", Blocks, typeof(BlockBehaviour), false), 1, 0.5f, 0, 0.25f);
            Box(Block("HalfBlock/HalfBottomBlock", Blocks, typeof(BlockBehaviour), false), 1, 0.5f, 0, -0.25f);
            // A thin 0.2 box centred 0.4 up, so only the top strip of the cell, y 0.3 to 0.5, is
            // solid.
            Box(Block("OnewayBlock", Blocks, typeof(BlockBehaviour), false), 1, 0.2f, 0, 0.4f);
            // On Pierceable, which is outside the Ground mask, so the player does not count it as
            // ground.
            Block("UneditableArea", Pierceable, typeof(BlockBehaviour));
            Block("JumpBlock", Blocks, typeof(JumpBlock));
            Block("CantJumpBlock", Blocks, typeof(CantJumpBlock));
            Block("BreakBlock", Blocks, typeof(BreakBlock));
            // On Appearable, which the Ground mask includes.
            Block("SchrodingerBlock", Appearable, typeof(SchrodingerBlock));
            // A 0.8x0.1 sensor centred on the brick's bottom edge.
            Part(Block("BrickBlock", Blocks, typeof(BrickBlock)), "BottomCollider", 0, -0.5f, 0.8f, 0.1f, typeof(BrickBlockBottomCollider));
            var chikuwa = Block("ChikuwaBlock", Blocks, typeof(ChikuwaBlock));
            chikuwa.AddComponent<Rigidbody2D>().isKinematic = true;
            // Each fan's area is offset 2 cells in its direction and is 1x3 when vertical, 3x1
            // when horizontal. FanBlockU's area is centred at (0,2), spanning y 0.5 to 3.5, which
            // are the three cells above the block.
            foreach (var (suffix, direction, x, y) in new[] { ("U", "Up", 0, 2), ("L", "Left", -2, 0), ("R", "Right", 2, 0), ("D", "Down", 0, -2) })
            {
                var fan = Block("FanBlock" + suffix, Blocks, typeof(FanBlock));
                fan.GetComponent<FanBlock>().Set("direction", direction).Set("groundLayer", (LayerMask)(Ground | (1 << PlayerLayer)));
                // The area's script gets the same direction name as its fan.
                Part(fan, "FanArea", x, y, x == 0 ? 1 : 3, x == 0 ? 3 : 1, typeof(FanBlockAreaCollider)).GetComponent<FanBlockAreaCollider>().Set("direction", direction);
            }
            // The door's sensor, at 1.2, reaches 0.1 beyond each side of the 1x1 block.
            Part(Block("LockedDoor", Blocks, typeof(LockedDoor)), "DoorCollider", 0, 0, 1.2f, 1.2f, typeof(LockedDoorCollider));
            // Part puts the child on Ignore Raycast, so the inner box is moved back to Appearable
            // afterwards.
            Part(Block("ElectricDoorBlock", Appearable, typeof(ElectricDoorBlock)), "Inner", 0, 0, 0.9f, 0.9f).layer = Appearable;
            // The thorns cover the top edge only; the all-directions form below uses a 1.2 box
            // around the whole block.
            Part(Block("ThornyBlock", Blocks, typeof(BlockBehaviour)), "Thorns", 0, 0.5f, 0.9f, 0.2f, typeof(KillPlayerCollider));
            Part(Block("ThornyBlock(AllDirections)", Blocks, typeof(BlockBehaviour)), "Thorns", 0, 0, 1.2f, 1.2f, typeof(KillPlayerCollider));

            // The three laser pieces and the standalone cannon are shared by every cannon wired
            // below, and the standalone cannon is wired to itself.
            var laser = LaserPart("laser");
            var firstLaser = LaserPart("firstLaser");
            var lastLaser = LaserPart("lastLaser");
            var cannon = Obj("LaserCannon", null, typeof(LaserCannon));
            Wire(cannon.GetComponent<LaserCannon>(), laser, firstLaser, lastLaser, cannon);
            // Each laser block carries its own child cannon. It is wired to the same pieces and
            // points at the standalone cannon, not at itself.
            foreach (var (suffix, direction) in new[] { ("U", "Up"), ("D", "Down"), ("L", "Left"), ("R", "Right") })
            {
                var block = Block("Laser/LaserBlock" + suffix, LaserLayer, typeof(LaserBlock));
                block.GetComponent<LaserBlock>().Set("directionName", direction);
                Wire(Obj("LaserCannon", block, typeof(LaserCannon)).GetComponent<LaserCannon>(), laser, firstLaser, lastLaser, cannon);
            }

            // A kinematic body with three outer sensors on the bottom and sides, none on top, and
            // a smaller inside sensor.
            var box = Block("BoxBlock", Blocks, typeof(BoxBlock));
            box.AddComponent<Rigidbody2D>().isKinematic = true;
            Part(box, "Bottom", 0, -0.5f, 0.8f, 0.2f, typeof(BoxBlockOuterCollider));
            Part(box, "LeftSide", -0.5f, 0, 0.2f, 0.8f, typeof(BoxBlockOuterCollider));
            Part(box, "RightSide", 0.5f, 0, 0.2f, 0.8f, typeof(BoxBlockOuterCollider));
            Part(box, "Inside", 0, 0, 0.5f, 0.5f, typeof(BoxBlockInternalCollider));

            var mirrorL = Block("MirrorBlockL", Blocks, typeof(MirrorBlock), false);
            var mirrorR = Block("MirrorBlockR", Blocks, typeof(MirrorBlock), false);
            // Each form's collider is its own diagonal, as MirrorBlock turns beams (L '/', R '\'), so a turn moves the
            // point where a beam from any side meets the mirror, and the beam is rebuilt.
            mirrorL.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, 0.5f) };
            // Both forms skip the default box, so their only collider is the diagonal.
            mirrorR.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-0.5f, 0.5f), new Vector2(0.5f, -0.5f) };
            // Both forms get the tag and references to both, so either can stand in for the other.
            // isR is true only on the R form.
            foreach (var mirror in new[] { mirrorL, mirrorR })
            {
                mirror.tag = "Mirror";
                mirror.GetComponent<MirrorBlock>().Set("mirrorBlockL", mirrorL).Set("mirrorBlockR", mirrorR).Set("isR", mirror == mirrorR);
            }

            Block("SensorBlock", Pierceable, typeof(SensorBlock));
            Block("ElectricitySwitch", Blocks, typeof(ElectricitySwitch));
            // The key's 0.8 box sits on Pierceable, outside the Ground mask.
            Box(Block("KeyBlock", Pierceable, typeof(Key), false), 0.8f, 0.8f);
        }

        static GameObject LaserPart(string name)
        {
            // Each piece is 1 long and 0.3 thick on the laser layer, with a renderer named after
            // the piece.
            var part = Obj(name, null, typeof(Laser));
            part.layer = LaserLayer;
            Renderer(part, name);
            Box(part, 1, 0.3f);
            return part;
        }

        /// <summary>
        /// Sets the cannon's four fields. The field name laserCannnon is used as it stands.
        /// </summary>
        static void Wire(LaserCannon cannon, GameObject laser, GameObject firstLaser, GameObject lastLaser, GameObject cannonPrefab)
            => cannon.Set("laser", laser).Set("firstLaser", firstLaser).Set("lastLaser", lastLaser).Set("laserCannnon", cannonPrefab);

        static void GamePrefabs()
        {
            // TypeButton carries CheckMark and Text children beside its view and presenter
            // scripts.
            TypeButton = Button("TypeButton", null, typeof(BlockTypeButtonView), typeof(BlockTypeButtonPresenter));
            Ui("CheckMark", TypeButton, typeof(Image));
            Text("Text", TypeButton);
            Star = Obj("Star", null);
            Renderer(Star, "starPref");
            GridLine = Obj("GridLine", null, typeof(LineRenderer));

            SaveCanvas = Ui("SaveCanvas", null, typeof(Canvas), typeof(SavePanelPresenter));
            // The three buttons are children of the save canvas.
            foreach (var name in new[] { "SaveButton", "NoSaveButton", "BackButton" }) Button(name, SaveCanvas);

            GameTutorial = Obj("GameSceneTutorial", null, typeof(GameSceneTutorialModel), typeof(GameSceneTutorialPresenter), typeof(GameSceneTutorialView));
            // The recommend panel holds its OK button under an inner Panel, at the path
            // HelpRecommendPanel/Panel/OkButton.
            var helpRecommend = Ui("HelpRecommendPanel", null, typeof(Canvas));
            Button("OkButton", Ui("Panel", helpRecommend));
            var howToControl = Obj("HowToControl", null);
            howToControl.AddComponent<HowToControl>().Sprites();
            // Each key child's renderer uses the matching inactive sprite name, such as
            // inactiveLeft.
            foreach (var key in new[] { "Left", "Up", "Right" }) Renderer(Obj(key, howToControl), "inactive" + key);
            // The view's prefab fields are all filled with plain sprite objects, except the help
            // panel, the control hint and the arrow.
            GameTutorial.GetComponent<GameSceneTutorialView>()
                .Set("transparentSquare", Sprite2D("transparentSquare")).Set("backStageHintPrefab", Sprite2D("backStageHintPrefab"))
                .Set("helpRecommendPanel", helpRecommend).Set("howToControlPrefab", howToControl).Set("arrowPrefab", Arrow())
                .Set("questionPrefab", Sprite2D("questionPrefab")).Set("exclamationPrefab", Sprite2D("exclamationPrefab"));
            // The game tutorial gets its own focus controller, view and effects.
            Focus(GameTutorial);

            // The clear panel's image template; the Game scene sets it as imgPref.
            ClearImage = Ui("BlockImage", null, typeof(Image));
        }

        static void SelectPrefabs()
        {
            SelectTutorial = Obj("SelectSceneTutorial", null, typeof(SelectSceneTutorialModel), typeof(SelectSceneTutorialPresenter), typeof(SelectSceneTutorialView));
            Focus(SelectTutorial);
            // A stage button tells a double click from a click; nothing in the scripts listens to the double click.
            StageButton = Ui("StageButton", null, typeof(Image), typeof(DoubleClickButton), typeof(StageButtonView));
            // A new empty UnityEvent, so invoking it calls no listener.
            StageButton.GetComponent<DoubleClickButton>().OnDoubleClick = new UnityEngine.Events.UnityEvent();
            Text("Text", StageButton);
            ObjectInfoPanel = Ui("ObjectInfoPanel", null);
            Ui("BlockImage", ObjectInfoPanel, typeof(Image));
            Text("Count", ObjectInfoPanel);
            IndexLabel = Ui("IndexLabel", null, typeof(Image));
            RefleshCanvas = Ui("RefleshCanvas", null, typeof(Canvas));

            HelpCanvas = Ui("HelpCanvas", null, typeof(Canvas), typeof(HelpPanelPresenter));
            foreach (var name in new[] { "PrePageButton", "NextPageButton", "HideHelpButton" }) Button(name, HelpCanvas);
            // HelpImage1 to HelpImage7, each with the sprite of its own name, in page order under
            // HelpCanvas.
            for (int i = 1; i <= 7; i++) Ui("HelpImage" + i, HelpCanvas, typeof(Image)).GetComponent<Image>().sprite = Sprite("HelpImage" + i);
        }

        /// <summary>A FocusController with its view and the world and UI highlight effects.</summary>
        static void Focus(GameObject go)
        {
            // A new UI effect object is made on every call, so each tutorial gets its own
            // effPrefUI.
            go.AddComponent<FocusController>();
            var effectUi = Ui("FocusEffectUI", null, typeof(Image));
            effectUi.GetComponent<Image>().sprite = Sprite("effPrefUI");
            go.AddComponent<FocusView>().Set("effPref", Sprite2D("effPref")).Set("effPrefUI", effectUi);
        }

        /// <summary>The tutorial's arrow bobs over its target.</summary>
        static GameObject Arrow()
        {
            // A sprite object with EmphasizePoint added.
            var arrow = Sprite2D("arrowPrefab");
            arrow.AddComponent<EmphasizePoint>();
            return arrow;
        }

        static GameObject Sprite2D(string name)
        {
            // A root object with a renderer named after it, used for templates that are only a
            // picture.
            var go = Obj(name, null);
            Renderer(go, name);
            return go;
        }
    }
}
