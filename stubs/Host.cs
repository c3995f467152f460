// The host's side of the Unity stand-in, for the example and the tests only: register scene
// builders, load a scene, run frames, tap buttons, press keys, move the pointer, pause and resume
// the application, read what was recorded, and reset everything between runs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace StandIn
{
    public sealed class HostEvent
    {
        public HostEvent(string kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        public string Kind { get; }
        public string Text { get; }

        public override string ToString()
        {
            return "[" + Kind + "] " + Text;
        }
    }

    public static class Host
    {
        public const float FrameStep = 1f / 30f;

        /// <summary>Every side effect recorded since the last reset: log, warning, error, url, quit, app, analytics, flurry, scene, www, store, ads, social, prefs.</summary>
        public static readonly List<HostEvent> Events = new List<HostEvent>();

        /// <summary>Where recorded side effects are printed as they happen; null prints nothing.</summary>
        public static TextWriter Echo = Console.Out;

        /// <summary>Destroys everything and clears the engine and every stand-in, as a fresh start of the app.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Events.Clear();
        }

        public static void RegisterScene(string name, Action builder)
        {
            Engine.sceneBuilders[name] = builder;
        }

        /// <summary>Loads a registered scene at once: the old scene's objects are destroyed, the new one built, then woken.</summary>
        public static void LoadScene(string name)
        {
            Engine.LoadNow(name, false);
        }

        public static string ActiveScene
        {
            get { return Engine.ActiveScene; }
        }

        /// <summary>Makes objects with Awake held back until the builder returns, as a scene file would.</summary>
        public static void Build(Action builder)
        {
            Engine.Build(builder);
        }

        /// <summary>An object that is no scene's: a prefab for Instantiate. Its children are parented to it.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, null);
        }

        public static void RunFrame()
        {
            Engine.Frame(FrameStep);
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameStep);
            for (int i = 0; i < frames; i++)
                RunFrame();
        }

        /// <summary>Every object of the loaded scenes (inactive ones too), parents before children.</summary>
        public static List<GameObject> Objects()
        {
            return Engine.LiveObjects();
        }

        /// <summary>Finds an object by name, inactive ones included.</summary>
        public static GameObject Find(string name)
        {
            return Engine.LiveObjects().Find(o => o.name == name);
        }

        public static T FindComponent<T>() where T : Component
        {
            List<T> found = Engine.LiveComponents<T>();
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tap on the active button of that name: the pointer goes down on its place in one frame and
        /// comes up there in the next, where the press fires, as tk2d does; false when no such button
        /// can be pressed.
        /// </summary>
        public static bool Press(string name)
        {
            tk2dButton button = null;
            foreach (GameObject gameObject in Engine.LiveObjects())
            {
                if (gameObject.name == name && gameObject.activeInHierarchy && gameObject.GetComponent<tk2dButton>() != null)
                {
                    button = gameObject.GetComponent<tk2dButton>();
                    break;
                }
            }
            if (button == null)
            {
                RunFrame();
                return false;
            }
            Vector3 place = ScreenPoint(button.gameObject);
            Mouse(0, true, place);
            Input.SetMouseButton(0, false, place);
            bool pressed = button.Press();
            RunFrame();
            return pressed;
        }

        /// <summary>Where an object is on the screen, in pixels from the bottom left: its offset from the first active camera's centre.</summary>
        public static Vector3 ScreenPoint(GameObject gameObject)
        {
            tk2dCamera camera = Engine.LiveComponents<tk2dCamera>().Find(c => c.gameObject.activeInHierarchy);
            Vector3 centre = camera != null ? camera.transform.position : Vector3.zero;
            return gameObject.transform.position - centre + new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        /// <summary>Holds the key down for the next frame and runs it.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.SetKeyDown(key);
            RunFrame();
        }

        /// <summary>A mouse button going down or up at a screen position, in the next frame.</summary>
        public static void Mouse(int button, bool down, Vector3 position)
        {
            Input.SetMouseButton(button, down, position);
            RunFrame();
        }

        /// <summary>The held pointer moving to a screen position, in the next frame, with no new press.</summary>
        public static void MoveMouse(Vector3 position)
        {
            Input.mousePosition = position;
            RunFrame();
        }

        /// <summary>A finger going down at a screen position, moving that many pixels up (negative: down) over a few frames while held, and lifting.</summary>
        public static void Drag(Vector3 from, float pixels)
        {
            const int Steps = 5;
            Mouse(0, true, from);
            for (int step = 1; step <= Steps; step++)
                MoveMouse(from + new Vector3(0f, pixels * step / Steps, 0f));
            Mouse(0, false, from + new Vector3(0f, pixels, 0f));
        }

        public static void Pause()
        {
            Engine.Record("app", "paused");
            Engine.ApplicationPause(true);
        }

        public static void Resume()
        {
            Engine.Record("app", "resumed");
            Engine.ApplicationPause(false);
        }

        public static List<string> Recorded(string kind)
        {
            List<string> texts = new List<string>();
            foreach (HostEvent e in Events)
            {
                if (e.Kind == kind)
                    texts.Add(e.Text);
            }
            return texts;
        }
    }
}
