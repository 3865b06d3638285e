// The host's commands, one per line, as a person at the game would act: scenes, buttons, mouse, keys, axes,
// time, the host's physics (moves and contacts), sliders and dropdowns, and the screen shown as text.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Each command line is split into words and dispatched on the first. Commands that change
    /// input or the world step at least one frame through Frame, so the scene's scripts see the
    /// change before the next line runs. Every frame is followed by a scene report.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Printed for any first word the switch in Run does not know. It lists exactly the words
        /// Run accepts.
        /// </summary>
        public const string Help = @"commands:
  scene NAME               load a scene (Logo, Title, Setting, Credit, Select, Game, Clear)
  press OBJ                press a button, when it is active, enabled and interactable
  click X Y [B]            mouse button B (0 left, 1 right) down and up at world point X Y
  down X Y [B] | drag X Y | up [B]    press, move while held, release
  key KEY                  press and release a key (Z, Tab, LeftArrow, RightArrow, Plus, Minus, ...)
  keydown KEY | keyup KEY  hold or release a key
  axis NAME VALUE          hold an input axis (Horizontal, Vertical, Zoom, Mouse ScrollWheel); 0 lets go
  wait N | wait Ns         let N frames or N seconds pass
  move OBJ X Y             put an object at rest at a world point
  touch OBJ OBJ | part OBJ OBJ        two objects start or stop touching
  slider OBJ VALUE         drag a slider to a value and let go
  dropdown OBJ VALUE       choose a dropdown entry
  show [OBJ]               the active objects, or one object's subtree, as text; a colour not white and a scale not 1 are shown
  quit
OBJ is a name, a path a/b/c, the k-th active object of a name NAME#k, or @X,Y for the object at a world point.";

        /// <summary>
        /// All command output and scene reports go through this writer. Replacing it, for example
        /// with a StringWriter, captures the whole session as text.
        /// </summary>
        public static TextWriter Out = Console.Out;
        /// <summary>
        /// The scene name ReportScene last printed. Comparing against it makes each scene change
        /// print once, not once per frame.
        /// </summary>
        static string lastScene;

        /// <summary>Sets the save folder, builds the prefabs and scenes, and starts the first scene.</summary>
        public static void Start(string saveFolder, string firstScene = "Logo")
        {
            // Set before the scenes are registered and loaded, so anything built or loaded after
            // this sees the folder. A relative folder is resolved against the current directory.
            Application.persistentDataPath = Path.GetFullPath(saveFolder);
            // CreateDirectory does nothing when the folder already exists, so Start can be called
            // again on the same folder.
            Directory.CreateDirectory(Application.persistentDataPath);
            // Scenes.Register builds the prefabs first. Prefabs.Register returns at once after its
            // first run, so a second Start rebuilds only the scene table.
            Scenes.Register();
            // The loop is reset and lastScene cleared before the load, so after a restart the
            // first scene is reported again even if it has the same name as before.
            EngineLoop.Reset();
            lastScene = null;
            EngineLoop.LoadScene(firstScene);
            // Prints, for example, "[scene Logo]" for the default first scene.
            ReportScene();
        }

        /// <summary>Runs one command line; false for quit.</summary>
        public static bool Run(string line)
        {
            // Splitting with null separators splits on any whitespace, and empty entries are
            // dropped. So "click   1  2" gives the words click, 1 and 2.
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with '#' are skipped. They still return true, so a
            // script of commands keeps running.
            if (w.Length == 0 || w[0].StartsWith("#")) return true;
            // Only argument, index and format errors are caught. A missing word indexes past the
            // array, a bad number fails to parse, and Find, Part, Key and ToScreen throw
            // ArgumentException. Each is printed as "? message" and the run goes on. Any other
            // exception leaves Run.
            try
            {
                switch (w[0])
                {
                    // After the load request one frame is stepped. ReportScene then prints the new
                    // scene if the loaded name changed.
                    case "scene": SceneManager.LoadSceneAsync(w[1]); Frames(1); break;
                    case "press": Press(Find(w[1])); break;
                    // The button goes down at the point and stays down for one frame, then is
                    // released and one more frame runs. So scripts see a held frame and then a
                    // release. The button number is the fourth word, index 3, and defaults to 0.
                    case "click": MouseDown(w); Frames(1); Input.SetMouseButton(Button(w, 3), false); Frames(1); break;
                    case "down": MouseDown(w); Frames(1); break;
                    // Only the pointer moves. The button state is untouched, so a button pressed
                    // by down stays held while dragging.
                    case "drag": Input.mousePosition = ToScreen(Number(w[1]), Number(w[2])); Frames(1); break;
                    // up has no coordinates, so its optional button number is the second word,
                    // index 1.
                    case "up": Input.SetMouseButton(Button(w, 1), false); Frames(1); break;
                    // Two frames: one with the key down, one after it is released.
                    case "key": Input.SetKey(Key(w[1]), true); Frames(1); Input.SetKey(Key(w[1]), false); Frames(1); break;
                    case "keydown": Input.SetKey(Key(w[1]), true); Frames(1); break;
                    case "keyup": Input.SetKey(Key(w[1]), false); Frames(1); break;
                    // Axis names may hold spaces, so every word between the command and the last
                    // is joined back together. "axis Mouse ScrollWheel 0.5" sets the axis "Mouse
                    // ScrollWheel" to 0.5. The value then stays set until another axis command
                    // changes it.
                    case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), Number(w[w.Length - 1])); Frames(1); break;
                    // With an s suffix, seconds become frames by dividing by Time.deltaTime and
                    // rounding. At a deltaTime of 0.02, "wait 1s" runs 50 frames. A plain number
                    // is a frame count, and 0 or a negative count runs none.
                    case "wait": Frames(w[1].EndsWith("s") ? (int)Math.Round(Number(w[1].TrimEnd('s')) / Time.deltaTime) : int.Parse(w[1])); break;
                    // Unlike most commands, move changes the object at once without stepping a
                    // frame.
                    case "move": Move(Find(w[1]), Number(w[2]), Number(w[3])); break;
                    case "touch": Contact(w, true); break;
                    case "part": Contact(w, false); break;
                    case "slider":
                        // The slider is looked up before any frame runs. A missing object or one
                        // without a Slider is reported without a frame passing.
                        var slider = Part<Slider>(w[1]);
                        // The value is set inside the frame's act. Then the slider's EventTrigger
                        // gets a pointer-up, as a person letting go of the handle would give. A
                        // slider without a trigger only gets its value.
                        Frame(() =>
                        {
                            slider.value = Number(w[2]);
                            slider.GetComponent<EventTrigger>()?.OnPointerUp(new BaseEventData(EventSystem.current));
                        });
                        break;
                    // The dropdown's value is set directly and no frame is stepped. The index is
                    // an integer, and a non-integer is reported as a format error.
                    case "dropdown": Part<Dropdown>(w[1]).value = int.Parse(w[2]); break;
                    // Without an object, every active object is listed.
                    case "show": Out.Write(Show(w.Length > 1 ? Find(w[1]) : null)); break;
                    // The only case that returns false, which tells the caller to stop reading
                    // commands.
                    case "quit": return false;
                    default: Out.WriteLine(Help); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                Out.WriteLine("? " + e.Message);
            }
            return true;
        }

        /// <summary>
        /// Each frame goes through Frame, so a scene change during a long wait is reported at the
        /// frame it happens.
        /// </summary>
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame(null);
        }

        /// <summary>One frame, in which the host's own act runs as the engine's physics and event system would.</summary>
        static void Frame(Action act)
        {
            // The act, when given, runs inside the step, as the comment above describes.
            EngineLoop.Step(act);
            // Reporting after every frame keeps the printed scene in step with
            // EngineLoop.loadedScene.
            ReportScene();
        }

        static void ReportScene()
        {
            // When the name is unchanged nothing is printed. So only transitions appear in the
            // output.
            if (EngineLoop.loadedScene == lastScene) return;
            lastScene = EngineLoop.loadedScene;
            Out.WriteLine("[scene " + lastScene + "]");
        }

        /// <summary>Presses a button as the event system would: only an active, enabled and interactable one; the pointer is then over it and it is the selected object.</summary>
        public static void Press(GameObject go)
        {
            var button = go.GetComponent<Button>();
            // A refused press prints a message instead of throwing. That is why it has no "?"
            // prefix, and no frame is stepped.
            if (button == null || !go.activeInHierarchy || !button.enabled || !button.interactable)
            {
                Out.WriteLine("press: " + go.name + " is not an active, enabled and interactable button");
                return;
            }
            // Inside the frame, hover and selection are set before onClick is invoked. Listeners
            // that read the event system's selected object then find this button.
            Frame(() =>
            {
                // EventSystem.current can be missing, since of the scenes built here only Game
                // adds an EventSystem. The click is still invoked without it.
                if (EventSystem.current)
                {
                    EventSystem.current.SetPointerOver(go);
                    EventSystem.current.SetSelectedGameObject(go);
                }
                button.onClick.Invoke();
            });
        }

        static void Contact(string[] w, bool touch)
        {
            // Both references are resolved before the frame. Either object lacking a Collider2D
            // throws ArgumentException, caught by Run.
            Collider2D a = Part<Collider2D>(w[1]), b = Part<Collider2D>(w[2]);
            bool done = false;
            // EngineLoop reports whether the contact actually changed. A false result prints the
            // reason text below instead of throwing.
            Frame(() => done = touch ? EngineLoop.Touch(a, b) : EngineLoop.Part(a, b));
            if (!done) Out.WriteLine(touch ? "no contact: a collider is off, inactive or already touching" : "they were not touching");
        }

        /// <summary>An active object by name, path, NAME#k or @X,Y.</summary>
        public static GameObject Find(string reference)
        {
            GameObject found;
            // For "@X,Y", only objects carrying a Collider2D are candidates, and Distinct keeps an
            // object with several colliders once. The object must lie within 0.5 of the point on
            // each axis, and the nearest wins. "@2,3" matches an object at (2.4, 3) but not one at
            // (2.6, 3).
            if (reference.StartsWith("@"))
            {
                var xy = reference.Substring(1).Split(',');
                var at = new Vector2(Number(xy[0]), Number(xy[1]));
                found = Object.FindObjectsOfType<Collider2D>().Select(c => c.gameObject).Distinct()
                    .Where(go => Math.Abs(go.transform.position.x - at.x) <= 0.5f && Math.Abs(go.transform.position.y - at.y) <= 0.5f)
                    .OrderBy(go => Vector2.Distance(go.transform.position, at)).FirstOrDefault();
            }
            else if (reference.Contains("#"))
            {
                // "NAME#k" counts from 1 in the order FindObjectsOfType returns. "Star#2" skips
                // the first Star. A k of 0 skips nothing, the same as 1. A k past the count gives
                // null, and a non-number k is a format error.
                var parts = reference.Split('#');
                found = Object.FindObjectsOfType<GameObject>().Where(go => go.name == parts[0]).Skip(int.Parse(parts[1]) - 1).FirstOrDefault();
            }
            else found = GameObject.Find(reference);
            // A null result becomes ArgumentException, which Run prints as "? no active object
            // NAME".
            return found ?? throw new ArgumentException("no active object " + reference);
        }

        /// <summary>The host's physics: the object comes to rest at the point.</summary>
        static void Move(GameObject go, float x, float y)
        {
            // z is kept, so the object's depth relative to the camera and other sprites does not
            // change.
            go.transform.position = new Vector3(x, y, go.transform.position.z);
            var body = go.GetComponent<Rigidbody2D>();
            // Zeroing the velocity makes the object rest at the point instead of carrying its old
            // motion. Objects without a body are only moved.
            if (body != null) body.velocity = Vector2.zero;
        }

        /// <summary>
        /// Find then GetComponent. A missing component throws with the type's name, for example
        /// "Slider1 has no Slider".
        /// </summary>
        static T Part<T>(string reference) where T : Component
            => Find(reference).GetComponent<T>() ?? throw new ArgumentException(reference + " has no " + typeof(T).Name);

        /// <summary>A press on a world point: the pointer is over no UI object and nothing stays selected.</summary>
        static void MouseDown(string[] w)
        {
            // The pointer is placed before the button goes down, so the press lands on that point.
            Input.mousePosition = ToScreen(Number(w[1]), Number(w[2]));
            if (EventSystem.current)
            {
                // Selection and hover are cleared, so a button pressed earlier is no longer
                // selected or under the pointer when scripts read this world click.
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetPointerOver(null);
            }
            Input.SetMouseButton(Button(w, 3), true);
        }

        /// <summary>A world point in screen pixels, through the main camera.</summary>
        static Vector3 ToScreen(float x, float y)
        {
            // Only scenes with a camera tagged MainCamera can take world points. Elsewhere click,
            // down and drag report this message.
            var camera = Camera.main ?? throw new ArgumentException("this scene has no main camera");
            // The camera is treated as orthographic: the half height is orthographicSize and the
            // half width follows the screen aspect. With size 5 on a 1600x900 screen, the half
            // width is 5*1600/900, about 8.89.
            float halfHeight = camera.orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 c = camera.transform.position;
            // Each offset from the camera is scaled to half the screen and shifted to the centre.
            // With the camera at (0,0), size 5 and 1600x900, the point (5,0) gives x =
            // 5/8.89*800+800 = 1250 and y = 450. The camera's z is ignored.
            return new Vector3((x - c.x) / halfWidth * Screen.width / 2 + Screen.width / 2f, (y - c.y) / halfHeight * Screen.height / 2 + Screen.height / 2f, 0);
        }

        /// <summary>
        /// The word at the given index is parsed when present; otherwise the button is 0, the left
        /// one.
        /// </summary>
        static int Button(string[] w, int at) => w.Length > at ? int.Parse(w[at]) : 0;
        /// <summary>
        /// Enum.TryParse without ignoreCase is case-sensitive: "Tab" parses, "tab" does not.
        /// </summary>
        static KeyCode Key(string name) => Enum.TryParse(name, out KeyCode key) ? key : throw new ArgumentException("no key " + name);
        /// <summary>
        /// The invariant culture makes "0.5" parse with a dot whatever the machine's locale.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>The active objects under a root (or all), one a line, with their position, their scale when not 1 and what they show.</summary>
        public static string Show(GameObject root)
        {
            var text = new StringBuilder();
            // With a root, only objects at or below it are kept, root included, since Under starts
            // from the object itself.
            var objects = root == null ? Object.FindObjectsOfType<GameObject>() : Object.FindObjectsOfType<GameObject>().Where(go => Under(go, root)).ToArray();
            foreach (var go in objects)
            {
                int depth = 0;
                // Ancestors are counted up to the root's parent, so the root itself is depth 0 and
                // its children depth 1. Without a root, every ancestor counts. A root with no
                // parent stops at null the same way.
                for (var t = go.transform.parent; t != null && (root == null || t != root.transform.parent); t = t.parent) depth++;
                Vector3 p = go.transform.position;
                // Indented two spaces per level. The position is written with up to two decimals
                // in invariant format, for example "Player (1.5, -2)".
                text.Append(' ', depth * 2).Append(go.name).Append(FormattableString.Invariant($" ({p.x:0.##}, {p.y:0.##})"));
                // Scale appears only when it differs from exactly one on some axis.
                if (go.transform.localScale != Vector3.one) text.Append(" scale=" + go.transform.localScale);
                // Most components describe themselves as an empty string when in their default
                // state, so a bare line means nothing unusual.
                foreach (var c in go.GetComponents<Component>()) text.Append(Describe(c));
                text.AppendLine();
            }
            return text.ToString();
        }

        static bool Under(GameObject go, GameObject root)
        {
            // The walk starts at the object itself, so the root counts as under itself.
            for (var t = go.transform; t != null; t = t.parent) if (t == root.transform) return true;
            return false;
        }

        /// <summary>
        /// White prints nothing, so only tinted Images and Texts show a colour.
        /// </summary>
        static string Tint(Color color) => color.Equals(Color.white) ? "" : " color=" + color;

        static string Describe(Component c)
        {
            switch (c)
            {
                // A null sprite leaves the name empty through ?.. A disabled renderer adds
                // "hidden". Only the alpha is shown, and only when it is below 1.
                case SpriteRenderer r: return " sprite=" + r.sprite?.name + (r.enabled ? "" : " hidden") + (r.color.a < 1 ? FormattableString.Invariant($" alpha={r.color.a:0.##}") : "");
                case Image i: return " image=" + i.sprite?.name + (i.enabled ? "" : " hidden") + Tint(i.color);
                case Text t: return " \"" + t.text + "\"" + Tint(t.color);
                case Button b: return " button" + (b.enabled ? "" : " disabled") + (b.interactable ? "" : " not-interactable");
                case Slider s: return FormattableString.Invariant($" slider={s.value:0.##}");
                case Dropdown d: return " dropdown=" + d.value;
                // Canvas, Collider2D and Rigidbody2D add text only when off or moving, keeping
                // lines short in the usual case.
                case Canvas v: return v.enabled ? "" : " canvas-off";
                case Collider2D k: return k.enabled ? "" : " collider-off";
                case Rigidbody2D r: return r.velocity == Vector2.zero ? "" : " velocity=" + r.velocity;
                // A source that is not playing adds nothing, so only sounds heard at that moment
                // appear, with their volume.
                case AudioSource a: return a.isPlaying ? FormattableString.Invariant($" playing={a.clip?.name} volume={a.volume:0.##}") : "";
                // Without a current state nothing is shown.
                case Animator a: return a.currentState == null ? "" : " animating=" + a.currentState;
                case Camera k: return FormattableString.Invariant($" size={k.orthographicSize:0.##}");
                default: return "";
            }
        }
    }
}
