using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace evdelix.Tests
{
    /// <summary>
    /// Runs the program through Program.Main in an AppDomain of its own, so that each test starts
    /// with fresh static state, in a working directory of its own. The lambdas handed to Ui and
    /// WaitFor run in that domain, so they take no captured variables.
    /// </summary>
    public class App : MarshalByRefObject, IDisposable
    {
        private Thread ui;

        public string Dir { get; private set; }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "evdelix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes a WAV file of the given length and tags it through TagLib.
        /// </summary>
        public static string Wav(string dir, string name, string artist, string title, int seconds)
        {
            string path = Path.Combine(dir, name);
            int bytes = 8000 * seconds;
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + bytes); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                w.Write("data".ToCharArray()); w.Write(bytes); w.Write(new byte[bytes]);
            }
            using (TagLib.File file = TagLib.File.Create(path))
            {
                file.Tag.Performers = new[] { artist };
                file.Tag.Title = title;
                file.Save();
            }
            return path;
        }

        /// <summary>
        /// Starts the program in a new folder on a saved playlist of songs "Artist{i} - Title{i}"
        /// of the given lengths in seconds.
        /// </summary>
        public static App StartWith(params int[] seconds)
        {
            string dir = NewDir();
            string[] paths = new string[seconds.Length];
            for (int i = 0; i < seconds.Length; i++) paths[i] = Wav(dir, "song" + i + ".wav", "Artist" + i, "Title" + i, seconds[i]);
            File.WriteAllLines(Path.Combine(dir, "playlist.txt"), paths);
            return Start(dir);
        }

        public static App Start(string dir)
        {
            AppDomain domain = AppDomain.CreateDomain(dir, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            App app = (App)domain.CreateInstanceAndUnwrap(typeof(App).Assembly.FullName, typeof(App).FullName);
            app.Run(dir);
            return app;
        }

        public void Run(string dir)
        {
            Dir = dir;
            Directory.SetCurrentDirectory(dir);
            ui = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(WaitFor(() => MainWindow.MW.Visible), "the main window did not open");
            Assert.True(WaitFor(() => MainBgWorker.arg == "loadingPlaylist" && !MainBgWorker.mainBgWorker.IsBusy), "the playlist did not load");
        }

        public T Ui<T>(Func<T> func)
        {
            return (T)MainWindow.MW.Invoke(func);
        }

        public void Ui(Action action)
        {
            MainWindow.MW.Invoke(action);
        }

        public TResult Ui<T, TResult>(Func<T, TResult> func, T arg)
        {
            return (TResult)MainWindow.MW.Invoke(func, arg);
        }

        /// <summary>
        /// Answers the modal dialog that opens next as a user does: types the text and Enter.
        /// </summary>
        public void Answer(string text)
        {
            WaitForDialog();
            if (text != "") Xdo("type --delay 20 \"" + text + "\"");
            Xdo("key Return");
        }

        public void WaitForDialog()
        {
            Assert.True(WaitFor(() => Application.OpenForms.Cast<Form>().Any(form => form.Modal && form.Visible)), "no dialog opened");
            Thread.Sleep(500);
        }

        /// <summary>
        /// Drives the display as a user does, through xdotool.
        /// </summary>
        public static void Xdo(string args)
        {
            Process.Start("xdotool", args).WaitForExit();
        }

        /// <summary>
        /// Presses the left button at a point of a control of the main window, holds it a moment,
        /// and releases it.
        /// </summary>
        public void Click(Func<System.Drawing.Point> pointOnScreen)
        {
            System.Drawing.Point point = Ui(pointOnScreen);
            Xdo("mousemove " + point.X + " " + point.Y + " mousedown 1 sleep 0.3 mouseup 1");
        }

        /// <summary>
        /// Polls the condition on the UI thread until it holds or the time is up.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; Thread.Sleep(20))
            {
                if (MainWindow.MW != null && MainWindow.MW.IsHandleCreated && Ui(condition)) return true;
            }
            return false;
        }

        public bool Ended(int milliseconds = 10000)
        {
            return ui.Join(milliseconds);
        }

        /// <summary>
        /// Closes the window, as the user does, if the test has not ended the run.
        /// </summary>
        public void Dispose()
        {
            if (ui.IsAlive) Ui(() => MainWindow.MW.Close());
            ui.Join(10000);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
