// Plays the part of the Unity player: starts the game, runs its frames and turns typed commands
// into the touches, keys and pointer events a player would make; prints the screen as text.
namespace Host
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Fennolix.CoreUI;
    using Fennolix.Environment.Common;
    using Fennolix.Environment.Player;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    /// <summary>
    /// Drives one game run: the constructor loads the scenes, Execute maps each command to input
    /// and advances game time, and Show renders the active UI as text. Static state is reset in the
    /// constructor, so only one Session at a time gives correct output.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Given to Application.version when the session starts.
        /// </summary>
        public const string Version = "1.0.3";
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        // How many of the stand-ins' recorded sounds and particle plays the last `show` printed.
        private static int soundsShown, particlesShown;

        /// <summary>
        /// Resets the engine and the played-list counters, points the save path at the data
        /// directory and sets language, version and random seed. It then steps up to 100 frames
        /// until a MainMenuView is active and runs 0.1 s more. Languages other than ru and es map
        /// to English.
        /// </summary>
        public Session(string dataDirectory, string language = "en", int seed = 1)
        {
            Engine.Reset();
            soundsShown = particlesShown = 0;
            System.IO.Directory.CreateDirectory(dataDirectory);
            Application.persistentDataPath = dataDirectory;
            Application.systemLanguage = language == "ru" ? SystemLanguage.Russian : language == "es" ? SystemLanguage.Spanish : SystemLanguage.English;
            Application.version = Version;
            UnityEngine.Random.InitState(seed);
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Loading);
            for (var i = 0; i < 100 && Find<Fennolix.MainMenu.MainMenuView>() == null; i++)
            {
                Engine.Step();
            }

            Engine.Run(0.1f);
        }

        /// <summary>
        /// Becomes true once Application.Quit has been called, such as by the quit command; Program
        /// stops reading lines then.
        /// </summary>
        public bool Quit => Application.QuitRequested;

        /// <summary>
        /// The first active object in Objects order that carries T, or null when there is none.
        /// </summary>
        public static T Find<T>() where T : Component
        {
            return Objects().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>Every scene object, depth first, the active ones alone unless asked.</summary>
        public static IEnumerable<GameObject> Objects(bool includeInactive = false)
        {
            // Roots are pushed reversed and children pushed reversed, so pops come in scene order,
            // depth first with a parent before its children. An inactive object is skipped with
            // its whole subtree, since its children are never pushed.
            var stack = new Stack<Transform>(Engine.SceneRoots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t == null || (!includeInactive && !t.gameObject.activeSelf))
                {
                    continue;
                }

                yield return t.gameObject;
                foreach (var child in t.Cast<Transform>().Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// A segment matches an object's name, its name with (Clone), or the text of an active
        /// child Text, so a button can be named by its caption.
        /// </summary>
        private static bool Matches(GameObject o, string segment)
        {
            return o.name == segment || o.name == segment + "(Clone)"
                || o.transform.Cast<Transform>().Any(c => c.gameObject.activeSelf && c.GetComponent<Text>() is Text t && t.text == segment);
        }

        /// <summary>The active object whose name, or path ending, is NAME (`A/B`: B below A; `NAME#N`: the Nth such).</summary>
        public static GameObject FindNamed(string name)
        {
            var hash = name.LastIndexOf('#');
            if (!(hash > 0 && int.TryParse(name.Substring(hash + 1), out var nth)))
            {
                nth = 1;
                hash = name.Length;
            }

            var parts = name.Substring(0, hash).Split('/');
            foreach (var o in Objects())
            {
                if (!Matches(o, parts[^1]))
                {
                    continue;
                }

                var i = parts.Length - 2;
                for (var t = o.transform.parent; t != null && i >= 0; t = t.parent)
                {
                    if (Matches(t.gameObject, parts[i]))
                    {
                        i--;
                    }
                }

                // An object whose ancestors meet every earlier segment counts toward N; once N
                // matches are counted it is returned.
                if (i < 0 && --nth == 0)
                {
                    return o;
                }
            }

            throw new ArgumentException("no active object named " + name);
        }

        /// <summary>The nearest active world object with that name or tag (a part without a collider, such as a bush's Berries, stands for its parent).</summary>
        private static GameObject FindWorld(string name)
        {
            var me = Find<PlayerView>().gameObject;
            var player = me.transform.position;
            bool Solid(Transform t) => t != null && t.gameObject != me && t.GetComponent<Collider>() is Collider c && c.enabled;
            return Objects().Where(o => !(o.transform is RectTransform) && (o.name == name || o.name == name + "(Clone)" || o.tag == name))
                .Select(o => Solid(o.transform) ? o : Solid(o.transform.parent) ? o.transform.parent.gameObject : null).Where(o => o != null)
                .OrderBy(o => Vector3.Distance(o.transform.position, player)).FirstOrDefault()
                ?? throw new ArgumentException("no world object named " + name);
        }

        /// <summary>
        /// Blank lines and lines starting with # do nothing. Every command except wait, show and
        /// quit ends by running 0.04 s of frames, so the game reacts before the next line.
        /// </summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return string.Empty;
            }

            // Numbers parse with the invariant culture, so 0.5 reads the same on any system
            // locale.
            float Number(int i) => float.Parse(words[i], Invariant);
            string Rest(int i) => string.Join(" ", words.Skip(i));
            switch (words[0])
            {
                case "click":
                    PointerInput.Click(FindNamed(Rest(1)));
                    break;
                case "press":
                    PointerInput.Down(FindNamed(Rest(1)), Vector2.zero);
                    break;
                case "release":
                    PointerInput.Up(FindNamed(Rest(1)), Vector2.zero);
                    break;
                case "type":
                    // Only the second word names the field; everything after it is the typed text,
                    // spaces included.
                    FindNamed(words[1]).GetComponent<InputField>().text = Rest(2);
                    break;
                case "slide":
                    FindNamed(words[1]).GetComponent<Slider>().value = Number(2);
                    break;
                case "key":
                    this.Hold(words[1], 0);
                    return this.Frames(0.04f);
                case "hold":
                    this.Hold(words[1], Number(2));
                    break;
                case "stick":
                    // stick x y seconds sets the joystick input, runs for that time, and resets it
                    // to zero. With a fifth word, that key is held for the same time instead.
                    var stick = Find<Joystick>() ?? throw new ArgumentException("no joystick on screen");
                    stick.SetInput(Number(1), Number(2));
                    if (words.Length > 4)
                    {
                        this.Hold(words[4], Number(3));
                    }
                    else
                    {
                        Engine.Run(Number(3));
                    }

                    stick.SetInput(0, 0);
                    break;
                case "drag":
                    this.Drag(new Vector2(Number(1), Number(2)));
                    break;
                case "goto":
                    this.GoTo(FindWorld(Rest(1)));
                    break;
                case "tap":
                    this.Tap(FindWorld(Rest(1)));
                    break;
                case "wait":
                    return this.Frames(Number(1));
                case "show":
                    return Show();
                case "quit":
                    Application.Quit();
                    return string.Empty;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }

            return this.Frames(0.04f);
        }

        /// <summary>
        /// Runs the game for that many seconds and returns no text, so only show prints the screen.
        /// </summary>
        private string Frames(float seconds)
        {
            Engine.Run(seconds);
            return string.Empty;
        }

        /// <summary>
        /// A KeyCode name sets that key, Horizontal or Vertical sets the axis to 1, and any other
        /// word is set as a button. One Step runs while it is down before the timed run, so even a
        /// zero-second hold is seen for a frame.
        /// </summary>
        private void Hold(string key, float seconds)
        {
            var isKey = Enum.TryParse<KeyCode>(key, out var code);
            var isAxis = key == "Horizontal" || key == "Vertical";
            Action<bool> set = down =>
            {
                if (isKey)
                {
                    Input.SetKey(code, down);
                }
                else if (isAxis)
                {
                    Input.SetAxis(key, down ? 1 : 0);
                }
                else
                {
                    Input.SetButton(key, down);
                }
            };
            set(true);
            Engine.Step();
            Engine.Run(seconds);
            set(false);
        }

        /// <summary>
        /// The drag starts at three quarters of the width and half the height and moves in 10 equal
        /// steps, one frame each. A delta of (100, 0) moves 10 per step and ends 100 right of the
        /// start. Touches and pointer events are sent together, and touches are cleared at the end.
        /// </summary>
        private void Drag(Vector2 delta)
        {
            var area = Find<CameraMoveRotator>().gameObject;
            var start = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
            Input.SetTouches(new[] { new Touch { fingerId = 0, position = start, phase = TouchPhase.Began } });
            PointerInput.Down(area, start);
            PointerInput.BeginDrag(area, start);
            const int Steps = 10;
            for (var i = 1; i <= Steps; i++)
            {
                var position = start + delta * ((float)i / Steps);
                Input.SetTouches(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Moved } });
                PointerInput.Drag(area, position, delta / Steps);
                Engine.Step();
            }

            PointerInput.EndDrag(area, start + delta);
            Input.SetTouches(new Touch[0]);
        }

        /// <summary>
        /// Puts the player 2 units from the target on the level line toward where the player stood,
        /// using Vector3.back when they overlap. It lifts the player 1.05 above the higher of the
        /// terrain and the target's base, clears velocity, and turns player and look rotator to
        /// face the collider's centre.
        /// </summary>
        private void GoTo(GameObject target)
        {
            var player = Find<PlayerView>();
            var to = target.transform.position;
            var away = player.transform.position - to;
            away.y = 0;
            away = away.magnitude < 0.01f ? Vector3.back : away.normalized;
            var stand = to + away * 2f;
            if (Terrain.activeTerrain != null)
            {
                stand.y = Mathf.Max(Terrain.activeTerrain.SampleHeight(stand), to.y) + 1.05f;
            }

            player.transform.position = stand;
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            var eye = Find<PlayerObjectsInteractor>().camera.transform.position;
            var look = Quaternion.LookRotation(Center(target) - eye);
            var rotator = Find<CameraMoveRotator>();
            player.transform.rotation = look;
            rotator.Rotation = look;
            Engine.Step();
        }

        /// <summary>
        /// Needs a collider on the target; FindWorld only returns objects that have an enabled one.
        /// </summary>
        private static Vector3 Center(GameObject target) => target.GetComponent<Collider>().bounds.center;

        /// <summary>
        /// Projects the target's collider centre through Camera.main and presses and releases the
        /// look area at that point, with one frame between.
        /// </summary>
        private void Tap(GameObject target)
        {
            var screen = (Vector2)Camera.main.WorldToScreenPoint(Center(target));
            var area = Find<CameraMoveRotator>().gameObject;
            PointerInput.Down(area, screen);
            Engine.Step();
            PointerInput.Up(area, screen);
        }

        /// <summary>
        /// Reads the fill from how far the bar rect is shifted left: x -50 on a 200-wide bar gives
        /// 1 - 0.25, printed as 75%.
        /// </summary>
        private static string Percent(Component bar)
        {
            var rect = Wiring.Get<RectTransform>(bar, "_progressbarRectTransform");
            var fill = 1 + rect.anchoredPosition.x / rect.sizeDelta.x;
            return Mathf.RoundToInt(fill * 100).ToString(Invariant) + "%";
        }

        /// <summary>A slot as the player sees it: item name, stack count, wear, equipped and selected marks.</summary>
        private static string SlotText(Fennolix.InventorySystem.InventorySlotView slot)
        {
            var item = Wiring.Get<Fennolix.InventorySystem.Item>(slot, "_cachedItem");
            if (item == null)
            {
                return "empty";
            }

            // The item's name is a localization key, turned into text for the current language.
            var text = SmartLocalization.LanguageManager.Instance.GetTextValue(item.Name);
            var count = Wiring.Get<Text>(slot, "_countText");
            var bar = Wiring.Get<Component>(slot, "_durabilityBarView");
            text += count.gameObject.activeSelf ? " x" + count.text : string.Empty;
            text += bar.gameObject.activeSelf ? $" {Wiring.Get<int>(bar, "_currentValue")}/{Wiring.Get<int>(bar, "_maxValue")}" : string.Empty;
            // Equipped and selected are read from colours alone: a black content image means
            // equipped, and a slot colour equal to the selected colour means selected. A full slot
            // might read Axe 40/50 equipped.
            text += Wiring.Get<Image>(slot, "_contentImage").color == Color.black ? " equipped" : string.Empty;
            return text + (Wiring.Get<Image>(slot, "_slotImage").color == Wiring.Get<Color>(slot, "_selectedColor") ? " selected" : string.Empty);
        }

        /// <summary>
        /// Lists the active UI objects in scene order, then a line of panels, any sounds and
        /// particles played since the last show, and a status line. Objects inside a slot or recipe
        /// row are skipped after the row itself is printed, so their parts are not listed again.
        /// </summary>
        public static string Show()
        {
            var s = new StringBuilder();
            var panels = new List<string>();
            var slots = new Dictionary<string, int>();
            foreach (var o in Objects())
            {
                if (!o.activeInHierarchy || !(o.transform is RectTransform))
                {
                    continue;
                }

                var item = (Component)o.GetComponentInParent<Fennolix.InventorySystem.InventorySlotView>() ?? o.GetComponentInParent<Fennolix.CraftSystem.RecipeListItemView>();
                if (item is Fennolix.InventorySystem.InventorySlotView slot && item.gameObject == o)
                {
                    var name = o.name.Replace("(Clone)", string.Empty);
                    // Slots are numbered per name in print order, giving a name such as
                    // Slot/Button#2 that can be passed back to click.
                    slots[name] = slots.GetValueOrDefault(name) + 1;
                    s.AppendLine($"[{name}/Button#{slots[name]}: {SlotText(slot)}]");
                }
                else if (item is Fennolix.CraftSystem.RecipeListItemView recipe && item.gameObject == o)
                {
                    s.AppendLine($"{o.name.Replace("(Clone)", string.Empty)}: {Wiring.Get<Text>(recipe, "_itemNameText").text} {Wiring.Get<Text>(recipe, "_itemCountText").text}");
                }

                if (item != null)
                {
                    continue;
                }

                if (o.GetComponent<Button>() is Button b)
                {
                    // The first non-empty child text is the button's label, which is why Text
                    // under a button is not printed again below.
                    var label = o.GetComponentsInChildren<Text>().Select(t => t.text).FirstOrDefault(t => !string.IsNullOrEmpty(t));
                    s.AppendLine($"[{o.name}{(label != null ? ": " + label : string.Empty)}]{(b.interactable ? string.Empty : " (disabled)")}");
                }
                else if (o.GetComponent<Toggle>() is Toggle toggle)
                {
                    s.AppendLine($"[{(toggle.isOn ? "x" : " ")}] {o.name}");
                }
                else if (o.GetComponent<Slider>() is Slider slider)
                {
                    s.AppendLine($"{o.name} <{slider.value.ToString("0.##", Invariant)}>");
                }
                else if (o.GetComponent<InputField>() is InputField field)
                {
                    s.AppendLine($"{o.name} [{field.text}_]");
                }
                else if (o.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text) && o.GetComponentInParent<Button>() == null)
                {
                    s.AppendLine($"{o.name}: {text.text}");
                }

                foreach (var bar in new Component[] { o.GetComponent<HealthbarView>(), o.GetComponent<HungerbarView>(), o.GetComponent<OxygenbarView>() })
                {
                    if (bar != null)
                    {
                        s.AppendLine($"{o.name} {Percent(bar)}");
                    }
                }

                // A panel is any object with a Fennolix View other than LocalizationView, which is
                // added to labels throughout the UI.
                if (o.GetComponents<MonoBehaviour>().Any(m => m.GetType().Namespace?.StartsWith("Fennolix") == true && m.GetType().Name.EndsWith("View") && !(m is Fennolix.Tools.LocalizationView)))
                {
                    panels.Add(o.name);
                }
            }

            s.AppendLine("Panels: " + string.Join(", ", panels));
            s.Append(Played("Sounds", AudioSource.Played, ref soundsShown)).Append(Played("Particles", ParticleSystem.Played, ref particlesShown));
            var player = Find<PlayerView>();
            var day = Find<DayNight>();
            s.Append($"Scene {SceneManager.GetActiveScene().name}");
            if (player != null)
            {
                var p = player.transform.position;
                s.Append($" | player ({p.x.ToString("0.0", Invariant)}, {p.y.ToString("0.0", Invariant)}, {p.z.ToString("0.0", Invariant)})");
            }

            if (day != null && day.enabled)
            {
                s.Append($" | time of day {day.currentTimeOfDay.ToString("0.00", Invariant)}");
            }

            var preview = Find<Fennolix.BuildSystem.PlayerBuildView>()?.currentPreview;
            if (preview != null && preview.gameObject.activeInHierarchy)
            {
                var q = preview.transform.position;
                s.Append($" | preview ({q.x.ToString("0.0", Invariant)}, {q.y.ToString("0.0", Invariant)}, {q.z.ToString("0.0", Invariant)}) {(preview.IsBuildable ? "green" : "red")}");
            }

            // GameObject.Find only finds active objects, so underwater shows only while the effect
            // is switched on.
            if (GameObject.Find("UnderwaterEffect") != null)
            {
                s.Append(" | underwater");
            }

            s.Append($" | ads shown {GoogleMobileAds.Api.InterstitialAd.ShowCount}");
            return s.AppendLine().ToString();
        }

        /// <summary>A line with the names played since the last show (the list may have been cleared since), none when there are none.</summary>
        private static string Played(string title, List<string> played, ref int shown)
        {
            var names = played.Skip(shown > played.Count ? 0 : shown).ToList();
            shown = played.Count;
            return names.Count == 0 ? string.Empty : $"{title}: {string.Join(", ", names)}{Environment.NewLine}";
        }
    }
}
