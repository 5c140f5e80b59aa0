using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace AVGTOOL.Tests
{
    /// <summary>
    /// Answers the modal windows that a job opens, as a user would: a queued handler for the
    /// next dialog of its type, message boxes recorded and answered with OK (or Cancel once asked).
    /// </summary>
    static class Ui
    {
        private static readonly List<KeyValuePair<Type, Action<Form>>> handlers = new List<KeyValuePair<Type, Action<Form>>>();
        private static readonly HashSet<Form> handled = new HashSet<Form>();
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult MessageAnswer = DialogResult.OK;
        /// <summary>Answers for the next message boxes, in turn, before MessageAnswer.</summary>
        public static readonly Queue<DialogResult> MessageAnswers = new Queue<DialogResult>();
        private static Timer timer;

        public static void Reset()
        {
            handlers.Clear();
            Messages.Clear();
            MessageAnswer = DialogResult.OK;
            MessageAnswers.Clear();
            if (timer == null)
            {
                timer = new Timer { Interval = 30 };
                timer.Tick += Tick;
                timer.Start();
            }
        }

        /// <summary>
        /// Disposes the dialogs that were shown, as their finalizers would fail once their
        /// owner is gone.
        /// </summary>
        public static void DisposeDialogs()
        {
            foreach (Form form in handled)
            {
                form.Dispose();
            }
            handled.Clear();
        }

        /// <summary>The next dialog of type T gets this handler, which fills it and closes it.</summary>
        public static void Expect<T>(Action<T> handler) where T : Form
        {
            handlers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => handler((T)f)));
        }

        private static void Tick(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !form.Modal || handled.Contains(form))
                {
                    continue;
                }
                handled.Add(form);
                // load_simple makes the project and closes itself
                if (form.GetType().Name == "load_simple")
                {
                    continue;
                }
                if (form.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add(MessageText(form));
                    form.DialogResult = MessageAnswers.Count > 0 ? MessageAnswers.Dequeue() : MessageAnswer;
                    continue;
                }
                int index = handlers.FindIndex(h => h.Key == form.GetType());
                if (index < 0)
                {
                    Messages.Add("unexpected dialog " + form.GetType().Name);
                    form.Close();
                    continue;
                }
                Action<Form> handler = handlers[index].Value;
                handlers.RemoveAt(index);
                // A timer does not tick again while its Tick runs: another one answers the
                // windows that the handler opens.
                using (Timer nested = new Timer { Interval = 30 })
                {
                    nested.Tick += Tick;
                    nested.Start();
                    try
                    {
                        handler(form);
                    }
                    catch (Exception e2)
                    {
                        // Recorded rather than thrown, so a failing handler ends the test
                        // instead of leaving the dialog open.
                        Messages.Add("handler failed: " + e2.Message);
                    }
                    nested.Stop();
                }
                if (form.Visible)
                {
                    form.Close();
                }
            }
        }

        private static string MessageText(Form form)
        {
            foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(string) && field.Name.Contains("text"))
                {
                    return (string)field.GetValue(form);
                }
            }
            return form.Text;
        }

        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>Lets the window process what is queued.</summary>
        public static void Pump()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }
    }
}
