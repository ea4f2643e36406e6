using System;
using System.Reflection;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The tests share the per-user registry key and the display, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WME.Tests
{
    /// <summary>
    /// Drives the program's windows as a person would: controls by name, menu items, buttons.
    /// </summary>
    static class Ui
    {
        public const string Key = @"Software\SageEncode";

        static Ui()
        {
            // As on Windows under a debugger: a window touched from a thread other than its own throws.
            Control.CheckForIllegalCrossThreadCalls = true;
        }

        /// <summary>Deletes the settings key, so a test starts from a key of its own making.</summary>
        public static void ResetSettings()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Key, false);
        }

        /// <summary>Writes name/value pairs as Setup and Save Settings write them (strings).</summary>
        public static void Save(params string[] namesAndValues)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
            }
        }

        public static string Setting(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key))
                return (string)key.GetValue(name);
        }

        /// <summary>Opens the main window as Main does.</summary>
        public static MainForm Start()
        {
            MainForm form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Get<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static string Shown(Form form)
        {
            return Get<TextBox>(form, "editFiles").Text;
        }

        /// <summary>Clicks a menu item by its path of texts, such as "Help", "About".</summary>
        public static void Menu(Form form, params string[] path)
        {
            Menu.MenuItemCollection items = form.Menu.MenuItems;
            MenuItem item = null;
            foreach (string text in path)
            {
                item = items.Cast<MenuItem>().First(m => m.Text == text);
                items = item.MenuItems;
            }
            item.PerformClick();
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }

        /// <summary>Answers the next modal window that matches, once it is shown.</summary>
        public static void WhenShown(Func<Form, bool> match, Action<Form> answer)
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                Application.Idle -= idle;
                answer(form);
            };
            Application.Idle += idle;
        }

        /// <summary>Answers the folder dialog of a form's private field with the given folder.</summary>
        public static void AnswerFolder(Form owner, string folder)
        {
            FieldInfo field = owner.GetType().GetField("folderBrowserDialog1", BindingFlags.Instance | BindingFlags.NonPublic);
            ((FolderBrowserDialog)field.GetValue(owner)).SelectedPath = folder;
            WhenShown(f => f.GetType().Name == "DialogForm",
                dialog => dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick());
        }

        /// <summary>Keeps the window's messages moving until the condition holds.</summary>
        public static void WaitFor(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }
}
