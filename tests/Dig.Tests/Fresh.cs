using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;
using StandIn;
using Dig.Common;
using Dig.Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dig.Tests
{
    /// <summary>
    /// Each test starts as a fresh launch of the app: its own prefs file, a reset host, the game's
    /// static state as the runtime first makes it, and the example's scenes registered.
    /// </summary>
    public static class Fresh
    {
        /// <summary>The game's types whose static state a launch makes anew.</summary>
        private static readonly Type[] Relaunched = { typeof(Utils), typeof(AdManager), typeof(IAPManager) };

        /// <summary>
        /// The runtime runs a static constructor at the first touch, and Utils' loads and saves a game;
        /// that run goes to a scratch prefs file, so the first test's launch is a first launch too.
        /// </summary>
        static Fresh()
        {
            Environment.SetEnvironmentVariable("OBSCURED_PREFS_FILE", Path.Combine(Path.GetTempPath(), "dig-tests", Guid.NewGuid().ToString("N"), "prefs.json"));
            foreach (Type type in Relaunched)
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }

        public static string PrefsFile { get; private set; }

        /// <summary>A new install, or one whose prefs file holds the given JSON.</summary>
        public static void App(string prefsJson = null)
        {
            PrefsFile = Path.Combine(Path.GetTempPath(), "dig-tests", Guid.NewGuid().ToString("N"), "prefs.json");
            Directory.CreateDirectory(Path.GetDirectoryName(PrefsFile));
            if (prefsJson != null)
                File.WriteAllText(PrefsFile, prefsJson);
            Environment.SetEnvironmentVariable("OBSCURED_PREFS_FILE", PrefsFile);
            // A phone set to English, whatever this machine's language.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            // An ad network that fills, whatever this machine's settings say.
            Environment.SetEnvironmentVariable(Ads.NoFillSetting, null);
            WebServer.PointAtNothing();
            Host.Echo = null;
            Host.Reset();
            foreach (Type type in Relaunched)
                Relaunch(type);
            Scenes.Register();
        }

        /// <summary>The same install started again: the prefs file is kept, everything else is new.</summary>
        public static void Restart()
        {
            Host.Reset();
            foreach (Type type in Relaunched)
                Relaunch(type);
            Scenes.Register();
        }

        /// <summary>Loads the splash and runs until the menu scene is up, the title still animating.</summary>
        public static void Boot()
        {
            Host.LoadScene(Scenes.Splash);
            Host.RunSeconds(2f);
        }

        /// <summary>Boots, lets the title finish and presses Start: level select is showing.</summary>
        public static void ToLevelSelect()
        {
            Boot();
            Host.RunSeconds(6f);
            Assert.True(Host.Press("TS_StartButton"));
        }

        /// <summary>Changes the saved game before the app boots, through the game's own save.</summary>
        public static void Saved(Action edit)
        {
            edit();
            Utils.Save();
        }

        public static List<string> Errors
        {
            get { return Host.Recorded("error"); }
        }

        /// <summary>Clears a class's statics and runs its static constructor again, initialisers included.</summary>
        private static unsafe void Relaunch(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
        }
    }

    /// <summary>A web server on this machine that the WWW stand-in is pointed at for the game's host.</summary>
    public sealed class WebServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> files = new Dictionary<string, string>();

        public WebServer(string host = "www.studio.example")
        {
            int port = FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Environment.SetEnvironmentVariable(UnityEngine.WWW.HostsSetting, host + "=http://127.0.0.1:" + port);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Without a server the game's host is a closed port on this machine, so fetches fail at once.</summary>
        public static void PointAtNothing()
        {
            Environment.SetEnvironmentVariable(UnityEngine.WWW.HostsSetting, "www.studio.example=http://127.0.0.1:" + FreePort());
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Serves text at a path such as /downloads/news/3.pt; other paths answer 404.</summary>
        public void Put(string path, string text)
        {
            lock (files)
                files[path] = text;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string text;
                lock (files)
                    files.TryGetValue(context.Request.Url.AbsolutePath, out text);
                context.Response.StatusCode = text == null ? 404 : 200;
                byte[] body = Encoding.UTF8.GetBytes(text ?? string.Empty);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            PointAtNothing();
        }
    }
}
