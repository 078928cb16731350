/*
 * Gives the tests one background UI thread with its own message loop, plus ways to reach the
 * program's private fields and methods and to answer its modal dialogs. The static constructor
 * names a fresh profile folder through an environment variable, routes standard error into Log,
 * and starts the loop on a hidden form whose handle lets Run marshal work onto that thread. Answer
 * queues a timer that waits for the next modal form and hands it to the caller's code. Get and
 * Call also search base types. Parallel runs are switched off for the whole assembly, since the
 * tests share this thread, the registry and the library file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the program's forms on one UI thread with a message loop, answers its dialogs, and
    /// reaches the private members the program joins.
    /// </summary>
    public static class Ui
    {
        private static readonly Form context;
        /// <summary>
        /// A new GUID on each run keeps files from earlier runs out of the tests' folder.
        /// </summary>
        public static readonly string Profile = Path.Combine(Path.GetTempPath(), "upload-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly StringWriter Log = new StringWriter();

        static Ui()
        {
            // Set before any engine opens, so every upload copy and the engine log land in this
            // folder.
            Environment.SetEnvironmentVariable("UPLOAD_ENGINE_PROFILE_DIR", Profile);
            Directory.CreateDirectory(Profile);
            // The program logs to standard error, and the synchronized writer lets several threads
            // write to Log.
            Console.SetError(TextWriter.Synchronized(Log));
            ManualResetEvent ready = new ManualResetEvent(false);
            Form form = null;
            // An error in a window's message is logged, as Mono prints it, and the loop goes on for the next step.
            Application.ThreadException += (s, e) => Log.WriteLine(e.Exception);
            // Reading Handle makes the window handle exist before the loop starts, since Invoke
            // needs one; Application.Run with no form keeps the loop going until the process ends.
            Thread thread = new Thread(() => { form = new Form(); form.CreateControl(); IntPtr h = form.Handle; ready.Set(); Application.Run(); });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the test process alive.
            thread.IsBackground = true;
            thread.Start();
            // The context field is set only once the form and its handle exist.
            ready.WaitOne();
            context = form;
        }

        /// <summary>Builds and shows the main window, as the program's start does.</summary>
        public static FreeUploaderForFacebook.Main ShowMain()
        {
            return Run(() => { FreeUploaderForFacebook.Main main = new FreeUploaderForFacebook.Main(); main.Show(); return main; });
        }

        public static string EngineLog()
        {
            return File.ReadAllText(Path.Combine(Profile, "engine.log"));
        }

        /// <summary>
        /// Invoke blocks until the work has run on the UI thread, then returns its result or
        /// rethrows its exception.
        /// </summary>
        public static T Run<T>(Func<T> work) { return (T)context.Invoke(work); }

        public static void Run(Action work) { context.Invoke(work); }

        /// <summary>Answers the next modal dialog on the UI thread; call before the step that opens it.</summary>
        public static void Answer(Action<Form> answer)
        {
            Run(() =>
            {
                // A modal dialog runs its own message loop on the UI thread, so this timer keeps
                // ticking while the step that opened the dialog is blocked.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (dialog == null) return;
                    // Disposing before answering makes each Answer handle exactly one dialog;
                    // ticks that find no visible modal form do nothing.
                    timer.Dispose();
                    answer(dialog);
                };
                timer.Start();
            });
        }

        /// <summary>Types the paths into a file dialog and presses Open or Save.</summary>
        public static void ChooseFiles(Form dialog, params string[] paths)
        {
            List<Control> controls = All(dialog).ToList();
            // The second control whose type is exactly ComboBox is taken as the name box, and each
            // path is quoted, so two paths become "a" "b".
            controls.Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = string.Join(" ", paths.Select(p => "\"" + p + "\""));
            controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                // Depth first: each control comes before its children.
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }

        /// <summary>
        /// Single throws when no control, or more than one, carries the name.
        /// </summary>
        public static T Find<T>(Form form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        public static void Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // The condition is checked on the UI thread every 20 ms, and the test fails after 20
            // seconds.
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        public static object Get(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            // Walks up the base types, since a base class's private fields are not returned for a
            // derived type; a Type target reads a static field.
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) return field.GetValue(target is Type ? null : target);
            }
            throw new MissingFieldException(name);
        }

        public static void Set(object target, string name, object value)
        {
            // Looks only at non-public instance fields declared on the exact runtime type.
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                if (method != null)
                {
                    try { return method.Invoke(target is Type ? null : target, args); }
                    catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                }
            }
            throw new MissingMethodException(name);
        }

        public static string NewFile(string name, int size)
        {
            string path = Path.Combine(Profile, "source", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file holds that many zero bytes, in a source folder under the profile.
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }
    }
}
