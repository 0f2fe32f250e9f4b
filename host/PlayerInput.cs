using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survivor.Host
{
    /// <summary>
    /// The player's mouse and keyboard, as Unity's input and event system deliver them: actions read from a file,
    /// one a line (see README.md), each played through the event system and printed before the game's own log of it.
    /// </summary>
    public sealed class PlayerInput
    {
        private const float FrameTime = 1f / 30f;

        private static readonly string[] Verbs = { "wait", "click", "press", "hover", "leave", "drag", "key", "type", "set", "look" };

        private readonly Queue<string> lines = new Queue<string>();

        /// <summary>Standard input, read a line at a time as the game goes on, so that a player or a program can answer what it prints.</summary>
        private readonly TextReader reader;

        /// <summary>The frames the actions have played.</summary>
        public int Frames { get; private set; }

        /// <summary>Reads the actions from the file, or from standard input for "-"; an unknown line is an error.</summary>
        public PlayerInput(string file)
        {
            if (file == "-")
            {
                this.reader = Console.In;
                return;
            }
            foreach (string raw in File.ReadAllText(file).Split('\n'))
            {
                string line = Checked(raw);
                if (line != null)
                {
                    this.lines.Enqueue(line);
                }
            }
        }

        /// <summary>The line without its spaces, or null for a blank line or a comment; an unknown line is an error.</summary>
        private static string Checked(string raw)
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return null;
            }
            if (Array.IndexOf(Verbs, line.Split(' ')[0]) < 0)
            {
                throw new FormatException("unknown input line: " + line);
            }
            return line;
        }

        private string NextLine()
        {
            if (this.reader == null)
            {
                return this.lines.Count > 0 ? this.lines.Dequeue() : null;
            }
            for (string raw = this.reader.ReadLine(); raw != null; raw = this.reader.ReadLine())
            {
                string line = Checked(raw);
                if (line != null)
                {
                    return line;
                }
            }
            return null;
        }

        /// <summary>Plays every action in order, stepping a frame after each so that the game answers it.</summary>
        public void Play()
        {
            for (string line = this.NextLine(); line != null && !StandIn.QuitRequested; line = this.NextLine())
            {
                Console.WriteLine("[Input] " + line);
                List<string> words = Words(line);
                string verb = words[0];
                if (verb == "wait")
                {
                    this.Step(Seconds(words, 1));
                    continue;
                }
                if (verb == "look")
                {
                    Look();
                }
                else if (verb == "key")
                {
                    StandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), Arg(words, 1)));
                }
                else if (verb == "click" && words.Count == 1)
                {
                    StandIn.ClickMouse(0);
                }
                else
                {
                    GameObject target = Find(Arg(words, 1), verb == "hover" || verb == "leave" ? Hover : verb == "drag" ? DragFrom : Click);
                    if (target == null)
                    {
                        Console.WriteLine("[Input] found no active object " + Arg(words, 1));
                    }
                    else
                    {
                        this.Act(verb, target, words);
                    }
                }
                this.Step(FrameTime);
            }
        }

        private void Act(string verb, GameObject target, List<string> words)
        {
            switch (verb)
            {
                case "click":
                    StandInPointer.Click(target);
                    break;
                case "press":
                    StandInPointer.Down(target);
                    this.Step(Seconds(words, 2));
                    StandInPointer.Up(target);
                    break;
                case "hover":
                    StandInPointer.Enter(target);
                    break;
                case "leave":
                    StandInPointer.Exit(target);
                    break;
                case "drag":
                    GameObject onto = Find(Arg(words, 2), DropOn);
                    if (onto == null)
                    {
                        Console.WriteLine("[Input] found no active object " + Arg(words, 2));
                        break;
                    }
                    StandInPointer.DragAndDrop(target, onto, ScreenPoint(onto));
                    break;
                case "type":
                    TMP_InputField field = target.GetComponentInChildren<TMP_InputField>();
                    field.text = Arg(words, 2);
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "set":
                    Slider slider = target.GetComponentInChildren<Slider>();
                    if (slider.IsInteractable())
                    {
                        slider.value = float.Parse(Arg(words, 2), CultureInfo.InvariantCulture);
                    }
                    break;
            }
        }

        private void Step(float seconds)
        {
            for (float t = 0f; t < seconds - 0.0001f && !StandIn.QuitRequested; t += FrameTime)
            {
                StandIn.Step(FrameTime);
                this.Frames++;
            }
        }

        /// <summary>A line's words: a word in double quotes may hold spaces; the last word of a line takes the rest of it.</summary>
        private static List<string> Words(string line)
        {
            List<string> words = new List<string>();
            int arity = line.StartsWith("drag ") || line.StartsWith("type ") || line.StartsWith("press ") || line.StartsWith("set ") ? 3 : 2;
            int i = 0;
            while (i < line.Length)
            {
                if (line[i] == ' ')
                {
                    i++;
                    continue;
                }
                int end;
                if (line[i] == '"')
                {
                    end = line.IndexOf('"', i + 1);
                    end = end < 0 ? line.Length : end;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                end = words.Count == arity - 1 ? line.Length : line.IndexOf(' ', i);
                end = end < 0 ? line.Length : end;
                words.Add(line.Substring(i, end - i).Trim());
                i = end;
            }
            return words;
        }

        private static string Arg(List<string> words, int index)
        {
            if (index >= words.Count)
            {
                throw new FormatException("input line lacks a word: " + string.Join(" ", words));
            }
            return words[index];
        }

        private static float Seconds(List<string> words, int index)
        {
            return float.Parse(Arg(words, index), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The object that WHAT (or WHAT#N, the N-th, as look lists them) names: an active object, not faded out, named so
        /// ("name" or "parent/name") or showing the text (its own or a child's), taken to the part of it that takes the
        /// player's input.
        /// </summary>
        private static GameObject Find(string what, Func<Component, bool> takes)
        {
            int nth = 1;
            int hash = what.LastIndexOf('#');
            if (hash > 0 && int.TryParse(what.Substring(hash + 1), out nth))
            {
                what = what.Substring(0, hash);
            }
            else
            {
                nth = 1;
            }
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in StandIn.SceneObjects())
            {
                if (!go.activeInHierarchy || !Seen(go) || (go.name != what && Path(go) != what && !Shows(go, what)))
                {
                    continue;
                }
                GameObject input = InputPart(go, takes);
                for (Transform up = go.transform.parent; input == null && up != null; up = up.parent)
                {
                    input = TakesInput(up.gameObject, takes) ? up.gameObject : null;
                }
                if (input != null && !found.Contains(input))
                {
                    found.Add(input);
                }
            }
            return nth >= 1 && nth <= found.Count ? found[nth - 1] : null;
        }

        private static bool Click(Component c)
        {
            return c is IPointerClickHandler || c is IPointerDownHandler || c is Slider || c is TMP_InputField;
        }

        private static bool Hover(Component c)
        {
            return c is IPointerEnterHandler || c is IPointerExitHandler;
        }

        private static bool DragFrom(Component c)
        {
            return c is IBeginDragHandler || c is IDragHandler;
        }

        private static bool DropOn(Component c)
        {
            return c is IDropHandler || c is IEndDragHandler || Click(c);
        }

        private static bool Any(Component c)
        {
            return Click(c) || Hover(c) || DragFrom(c) || DropOn(c);
        }

        /// <summary>The object itself if it takes input, else its first active descendant that does (else the caller asks its parents).</summary>
        private static GameObject InputPart(GameObject go, Func<Component, bool> takes)
        {
            if (TakesInput(go, takes))
            {
                return go;
            }
            foreach (Transform child in go.transform)
            {
                GameObject part = child.gameObject.activeInHierarchy ? InputPart(child.gameObject, takes) : null;
                if (part != null)
                {
                    return part;
                }
            }
            return null;
        }

        private static bool TakesInput(GameObject go, Func<Component, bool> takes)
        {
            if (Groups(go).Exists(group => group.isActiveAndEnabled && !group.blocksRaycasts))
            {
                return false;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (takes(c) && (b == null || b.isActiveAndEnabled))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The text the object shows: its own, else a child's (with deep, else a deeper part's, nearest first, so that
        /// an object's own text is its label: an event's choice shows its button's text); with nearby, else the label beside
        /// it: the sibling named as it is (drawPileBtn's drawPileNumber), else its parent's (a button's label).</summary>
        private static TMP_Text Label(GameObject go, bool nearby, bool deep)
        {
            TMP_Text own = Shown(go);
            if (own != null)
            {
                return own;
            }
            List<Transform> layer = Children(go.transform);
            for (int depth = 0; layer.Count > 0 && (depth == 0 || deep); depth++)
            {
                List<Transform> next = new List<Transform>();
                foreach (Transform child in layer)
                {
                    TMP_Text text = child.gameObject.activeInHierarchy ? Shown(child.gameObject) : null;
                    if (text != null)
                    {
                        return text;
                    }
                    if (child.gameObject.activeInHierarchy)
                    {
                        next.AddRange(Children(child));
                    }
                }
                layer = next;
            }
            Transform parent = go.transform.parent;
            if (!nearby || parent == null)
            {
                return null;
            }
            string name = go.name.Substring(0, Math.Min(go.name.Length, 5));
            foreach (Transform sibling in parent)
            {
                TMP_Text text = sibling != go.transform && sibling.name.StartsWith(name, StringComparison.Ordinal) ? Label(sibling.gameObject, false, false) : null;
                if (text != null)
                {
                    return text;
                }
            }
            return Label(parent.gameObject, false, false);
        }

        private static List<Transform> Children(Transform t)
        {
            List<Transform> children = new List<Transform>();
            foreach (Transform child in t)
            {
                children.Add(child);
            }
            return children;
        }

        private static bool Shows(GameObject go, string what)
        {
            TMP_Text label = Label(go, false, false);
            return label != null && label.text == what;
        }

        /// <summary>The object's first text component, when it shows a text.</summary>
        private static TMP_Text Shown(GameObject go)
        {
            TMP_Text[] texts = go.GetComponents<TMP_Text>();
            return texts.Length > 0 && !string.IsNullOrEmpty(texts[0].text) ? texts[0] : null;
        }

        /// <summary>What is seen on a tile of the arena: the character and the item on it.</summary>
        private static string StandingOn(GameObject go)
        {
            TileUnit tile = Array.Find(go.GetComponents<TileUnit>(), t => t != null);
            if (tile == null)
            {
                return "";
            }
            List<string> seen = new List<string>();
            if (tile.charaBase != null)
            {
                seen.Add(tile.charaBase.name + " " + tile.charaBase.hp + " hp");
            }
            if (tile.itemBase != null)
            {
                seen.Add(tile.itemBase.name);
            }
            return seen.Count == 0 ? "" : " [" + string.Join(", ", seen) + "]";
        }

        /// <summary>The object's name, behind its parent's: "parent/name", as Find takes it.</summary>
        private static string Path(GameObject go)
        {
            Transform parent = go.transform.parent;
            return parent == null ? go.name : parent.name + "/" + go.name;
        }

        /// <summary>Whether no canvas group over the object is faded out.</summary>
        private static bool Seen(GameObject go)
        {
            return !Groups(go).Exists(group => group.isActiveAndEnabled && group.alpha <= 0f);
        }

        /// <summary>The canvas groups over the object, as a pointer and the eye meet them: its own, its parents', and the one a
        /// widget holds as its `canvasGroup` (in a scene file a widget's own group; the stand-in gives it a part of its own).</summary>
        private static List<CanvasGroup> Groups(GameObject go)
        {
            List<CanvasGroup> groups = new List<CanvasGroup>();
            for (Transform up = go.transform; up != null; up = up.parent)
            {
                groups.AddRange(up.gameObject.GetComponents<CanvasGroup>());
                foreach (Component c in up.gameObject.GetComponents<Component>())
                {
                    FieldInfo own = c.GetType().GetField("canvasGroup", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (own != null && own.GetValue(c) is CanvasGroup held)
                    {
                        groups.Add(held);
                    }
                }
            }
            return groups;
        }

        /// <summary>Where the pointer is over the object: a UI object's own position, a world object's through the main camera.</summary>
        private static Vector2 ScreenPoint(GameObject go)
        {
            Camera cam = Camera.main;
            Vector3 at = go.transform.position;
            return go.transform is RectTransform || cam == null ? (Vector2)at : (Vector2)cam.WorldToScreenPoint(at);
        }

        /// <summary>Prints, in hierarchy order, each active object that takes the player's input and is seen (no canvas group
        /// over it faded out), with its name and the text it shows, and each other text that is seen, as `text "..."`.</summary>
        public static void Look()
        {
            List<GameObject> all = StandIn.SceneObjects();
            HashSet<GameObject> listed = new HashSet<GameObject>(all.FindAll(go => go.activeInHierarchy && TakesInput(go, Any) && Seen(go)));
            Dictionary<GameObject, TMP_Text> labels = new Dictionary<GameObject, TMP_Text>();
            foreach (GameObject go in listed)
            {
                labels[go] = Label(go, true, true);
            }
            HashSet<TMP_Text> shownAsLabel = new HashSet<TMP_Text>(labels.Values);
            foreach (GameObject go in all)
            {
                if (listed.Contains(go))
                {
                    string text = labels[go] == null ? null : labels[go].text;
                    Console.WriteLine("[Look] " + Path(go) + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"") + StandingOn(go));
                }
                else if (go.activeInHierarchy && Shown(go) != null && !shownAsLabel.Contains(Shown(go)) && Seen(go))
                {
                    Console.WriteLine("[Look] text \"" + Shown(go).text.Replace("\n", " ") + "\"");
                }
            }
        }
    }
}
