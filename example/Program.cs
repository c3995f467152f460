using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using StandIn;
using Dig.Common;

namespace Dig.Example
{
    /// <summary>
    /// The start: does Unity's part. Registers the scenes, loads SplashScene, runs 30 frames a
    /// second and reads commands from standard input, printing after each what changed.
    /// </summary>
    public static class Program
    {
        private const string Help =
            "commands: press NAME | back | drag PIXELS | wait SECONDS | pause | resume | look | quit | help\n" +
            "  press taps a button; drag moves a finger up mid-screen (negative: down) and lifts it\n" +
            "  press, back and drag run half a second after, so animations and delayed saves finish";

        /// <summary>
        /// What one object looked like at one snapshot. Text and Sprite stay null when the object
        /// has no TextMeshPro or tk2dBaseSprite, and Report then skips that comparison.
        /// </summary>
        private sealed class Seen
        {
            public bool Visible;
            public string Text;
            public string Sprite;
        }

        /// <summary>
        /// Runs until standard input ends or the game quits. Returns 0 on every path.
        /// </summary>
        public static int Main()
        {
            Host.Echo = null;
            Scenes.Register();
            // Index into Host.Events of the first event not yet printed. Report moves it on, so
            // each event prints once.
            int mark = 0;
            // Empty at first, so the opening report lists every object on screen as shown.
            Dictionary<string, Seen> before = new Dictionary<string, Seen>();
            Host.LoadScene(Scenes.Splash);
            Report(before, ref mark);
            Console.WriteLine(Help);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                // Taken before the command runs, so the report afterwards shows only what the
                // command, and the time it ran for, changed.
                before = Snapshot();
                // At most two parts, so the argument keeps its inner spaces: "press A B" looks for
                // a button named "A B".
                string[] parts = line.Split(new[] { ' ' }, 2);
                switch (parts[0])
                {
                    case "press":
                        string name = parts.Length < 2 ? string.Empty : parts[1].Trim();
                        if (!Host.Press(name))
                            Console.WriteLine(Host.Find(name) != null && Host.Find(name).activeInHierarchy ? "  " + name + " takes no presses now" : "  no active button " + name);
                        Host.RunSeconds(0.5f);
                        break;
                    case "back":
                        Host.PressKey(KeyCode.Escape);
                        Host.RunSeconds(0.5f);
                        break;
                    case "drag":
                        if (!Number(parts, out float pixels))
                            Console.WriteLine("  drag needs a number of pixels");
                        else
                            Host.Drag(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), pixels);
                        // Time still runs after a drag with a bad number, as it does for press and
                        // back.
                        Host.RunSeconds(0.5f);
                        break;
                    // Unlike press, back and drag, wait adds no half second of its own. A bad
                    // number runs no time at all.
                    case "wait":
                        if (!Number(parts, out float seconds))
                            Console.WriteLine("  wait needs a number of seconds");
                        else
                            Host.RunSeconds(seconds);
                        break;
                    case "pause":
                        Host.Pause();
                        break;
                    case "resume":
                        Host.Resume();
                        break;
                    case "look":
                        Look();
                        break;
                    case "quit":
                        return Quit(before, ref mark);
                    case "help":
                        Console.WriteLine(Help);
                        break;
                    default:
                        Console.WriteLine("  unknown command; " + Help);
                        break;
                }
                // Only events after the last report count, so a quit that was already printed does
                // not end the program a second time. This check comes before Report, so Quit's
                // report prints the quit event together with anything the pause writes.
                if (Host.Events.Skip(mark).Any(e => e.Kind == "quit"))
                    return Quit(before, ref mark);
                Report(before, ref mark);
            }
            // End of input returns without the pause that Quit does.
            return 0;
        }

        /// <summary>The command's argument as a number.</summary>
        private static bool Number(string[] parts, out float value)
        {
            value = 0f;
            // The invariant culture makes "0.5" read the same on every machine, and "0,5" fails. A
            // leading sign is accepted, so "drag -120" drags down. value is 0 whenever this
            // returns false.
            return parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>The quit command, and the game's own Application.Quit, end the program.</summary>
        private static int Quit(Dictionary<string, Seen> before, ref int mark)
        {
            // Leaving a phone app pauses it first; that is when the game saves.
            Host.Pause();
            Report(before, ref mark);
            return 0;
        }

        /// <summary>
        /// On screen: active, and inside the camera's view, as big as the game computes it, so what
        /// the menus park beside the view to hide it is off screen.
        /// </summary>
        private static Func<GameObject, bool> OnScreen()
        {
            // Uses the first active tk2dCamera found. With none, the view is centred on the
            // origin.
            tk2dCamera camera = Host.Objects().Select(o => o.GetComponent<tk2dCamera>()).FirstOrDefault(c => c != null && c.gameObject.activeInHierarchy);
            Vector3 centre = camera != null ? camera.transform.position : Vector3.zero;
            return gameObject =>
            {
                Vector3 position = gameObject.transform.position;
                // Tests only the object's position, with the edges counted as inside, and not its
                // size. With an adjusted width of 1024, x may be at most 512 from the centre.
                return gameObject.activeInHierarchy && Math.Abs(position.x - centre.x) <= Utils.AdjustedScreenWidth / 2 && Math.Abs(position.y - centre.y) <= Utils.AdjustedScreenHeight / 2;
            };
        }

        private static string PathOf(GameObject gameObject)
        {
            Transform parent = gameObject.transform.parent;
            // Names from the root down, joined by '/', for example "Menu/MainMenu/MM_Shop".
            return parent == null ? gameObject.name : PathOf(parent.gameObject) + "/" + gameObject.name;
        }

        private static Dictionary<string, Seen> Snapshot()
        {
            Dictionary<string, Seen> seen = new Dictionary<string, Seen>();
            Func<GameObject, bool> onScreen = OnScreen();
            foreach (GameObject gameObject in Host.Objects())
            {
                TextMeshPro text = gameObject.GetComponent<TextMeshPro>();
                tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
                // Siblings with the same name share one path, and the one enumerated last
                // overwrites the others.
                seen[PathOf(gameObject)] = new Seen
                {
                    Visible = onScreen(gameObject),
                    Text = text != null ? text.text : null,
                    Sprite = sprite != null ? sprite.spriteName : null,
                };
            }
            return seen;
        }

        private static void Report(Dictionary<string, Seen> before, ref int mark)
        {
            Dictionary<string, Seen> after = Snapshot();
            foreach (KeyValuePair<string, Seen> now in after)
            {
                // An object missing from the earlier snapshot counts as having been hidden.
                before.TryGetValue(now.Key, out Seen was);
                bool wasVisible = was != null && was.Visible;
                // A child that flipped the same way as its parent is left out. Opening a popup
                // therefore prints one line for its top object, not one for each descendant.
                if (now.Value.Visible != wasVisible && !ParentChangedAlike(now.Key, now.Value.Visible, before, after))
                    Console.WriteLine("  " + (now.Value.Visible ? "shown  " : "hidden ") + now.Key);
                // Text and sprite changes are printed only for objects that are on screen now.
                if (!now.Value.Visible)
                    continue;
                // New objects and emptied texts print nothing here, because the shown line already
                // covers a new object. Newlines print as \n to keep one line per change.
                if (was != null && now.Value.Text != null && now.Value.Text != was.Text && now.Value.Text.Length > 0)
                    Console.WriteLine("  text   " + now.Key + ": \"" + now.Value.Text.Replace("\n", "\\n") + "\"");
                if (was != null && now.Value.Sprite != null && now.Value.Sprite != was.Sprite)
                    Console.WriteLine("  sprite " + now.Key + ": " + now.Value.Sprite);
            }
            foreach (KeyValuePair<string, Seen> gone in before)
            {
                // Printed only if the object was on screen, and only for the topmost object
                // removed. A child whose parent also vanished is left out.
                if (gone.Value.Visible && !after.ContainsKey(gone.Key) && !ParentGone(gone.Key, before, after))
                    Console.WriteLine("  gone   " + gone.Key);
            }
            // Log events are skipped, and prefs events print as save.
            for (; mark < Host.Events.Count; mark++)
            {
                HostEvent e = Host.Events[mark];
                if (e.Kind == "log")
                    continue;
                Console.WriteLine("  [" + (e.Kind == "prefs" ? "save" : e.Kind) + "] " + FirstLine(e.Text));
            }
        }

        private static bool ParentChangedAlike(string path, bool visible, Dictionary<string, Seen> before, Dictionary<string, Seen> after)
        {
            int cut = path.LastIndexOf('/');
            if (cut < 0)
                return false;
            string parent = path.Substring(0, cut);
            before.TryGetValue(parent, out Seen was);
            // A parent absent from the earlier snapshot counts as hidden then.
            return after.TryGetValue(parent, out Seen now) && now.Visible == visible && (was == null ? false : was.Visible) != visible;
        }

        private static bool ParentGone(string path, Dictionary<string, Seen> before, Dictionary<string, Seen> after)
        {
            int cut = path.LastIndexOf('/');
            return cut >= 0 && before.ContainsKey(path.Substring(0, cut)) && !after.ContainsKey(path.Substring(0, cut));
        }

        private static string FirstLine(string text)
        {
            int end = text.IndexOf('\n');
            return end < 0 ? text : text.Substring(0, end);
        }

        private static void Look()
        {
            Console.WriteLine("  scene " + Host.ActiveScene);
            List<GameObject> onScreen = Host.Objects().Where(OnScreen()).ToList();
            foreach (GameObject popup in onScreen.Where(o => o.GetComponent<PopupDialog>() != null))
                Console.WriteLine("  popup  " + PathOf(popup));
            foreach (GameObject gameObject in onScreen)
            {
                TextMeshPro text = gameObject.GetComponent<TextMeshPro>();
                tk2dBaseSprite sprite = gameObject.GetComponent<tk2dBaseSprite>();
                tk2dButton button = gameObject.GetComponent<tk2dButton>();
                if (text != null && text.text.Length > 0)
                    Console.WriteLine("  text   " + PathOf(gameObject) + ": \"" + text.text.Replace("\n", "\\n") + "\"");
                // An object is marked as a button only while its tk2dButton is enabled.
                if (sprite != null && sprite.spriteName.Length > 0)
                    Console.WriteLine("  sprite " + PathOf(gameObject) + ": " + sprite.spriteName + (button != null && button.enabled ? "  (button)" : string.Empty));
            }
        }
    }
}
