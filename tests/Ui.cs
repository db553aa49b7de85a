using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BRIRITOR.Tests
{
    /// <summary>
    /// Reaches a form's controls and handlers as its own events do.
    /// </summary>
    static class Ui
    {
        const BindingFlags Member = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        public static T Get<T>(object form, string field)
        {
            return (T)form.GetType().GetField(field, Member).GetValue(form);
        }

        public static void Call(object form, string handler, params object[] args)
        {
            form.GetType().GetMethod(handler, Member).Invoke(form, args);
        }

        /// <summary>
        /// Runs the action, then pumps messages until done says so; closes each message box
        /// shown meanwhile, on any thread, and gives their texts.
        /// </summary>
        public static List<string> MessageBoxes(Action action, Func<List<string>, bool> done = null)
        {
            List<string> texts = new List<string>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().DeclaringType == typeof(MessageBox)).ToArray())
                    {
                        texts.Add(Get<string>(box, "msgbox_text"));
                        box.Close();
                    }
                };
                timer.Start();
                action();
                for (DateTime end = DateTime.Now.AddSeconds(30); done != null && !done(texts) && DateTime.Now < end; Thread.Sleep(50))
                {
                    Application.DoEvents();
                }
            }
            return texts;
        }
    }
}
