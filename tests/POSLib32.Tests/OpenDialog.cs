/*
 * Lets tests drive the library's dialog forms from the test thread. WaitFor polls
 * Application.OpenForms until a visible form of the wanted type name with a created handle
 * appears. Every later action runs on that form's UI thread through Run, which uses Form.Invoke.
 * Find searches the control tree depth first and asserts that something matched, and Press, Type
 * and Click build on it to work buttons, text boxes and mouse-driven controls.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Galsabex.Payments.Tests
{
    /// <summary>
    /// Finds the library's dialog form once it is open and works its controls on the form's own
    /// thread, as a user would.
    /// </summary>
    public class OpenDialog
    {
        public readonly Form Form;

        OpenDialog(Form form)
        {
            Form = form;
        }

        public static OpenDialog WaitFor(string formType)
        {
            return WaitFor(formType, null);
        }

        /// <summary>
        /// Waits for an open form of the type that is not the one given.
        /// </summary>
        public static OpenDialog WaitFor(string formType, Form notThis)
        {
            // Polls every 50 ms for up to 20 seconds; the type is matched by short name only, and
            // IsHandleCreated is required because Invoke needs a window handle.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end)
            {
                FormCollection forms = Application.OpenForms;
                for (int i = 0; i < forms.Count; i++)
                {
                    Form form = forms[i];
                    // notThis lets a caller that already holds one dialog of this type wait for
                    // another of the same type.
                    if (form.GetType().Name == formType && form != notThis && form.Visible && form.IsHandleCreated)
                        return new OpenDialog(form);
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("No open " + formType);
        }

        public void Run(Action action)
        {
            // Invoke blocks until the action has run on the form's thread, and an exception thrown
            // there comes back to the test.
            Form.Invoke(action);
        }

        public T Find<T>(Func<T, bool> match) where T : Control
        {
            T found = null;
            // The search runs on the UI thread that owns the controls; the result leaves through
            // the captured local.
            Run(delegate { found = Find(Form, match); });
            Assert.NotNull(found);
            return found;
        }

        /// <summary>
        /// Checks each child before its descendants and returns the first match in that order, or
        /// null when nothing matches.
        /// </summary>
        static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T typed = child as T;
                if (typed != null && match(typed))
                    return typed;
                T inner = Find(child, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        public void Press(string buttonText)
        {
            Button button = Find<Button>(b => b.Text == buttonText);
            // Checking Enabled first makes a disabled button fail the test with its text instead
            // of the click going unnoticed.
            Run(delegate { Assert.True(button.Enabled, buttonText + " is disabled"); button.PerformClick(); });
        }

        public void Type(string name, string text)
        {
            TextBox box = Find<TextBox>(t => t.Name == name);
            Run(delegate { box.Text = text; });
        }

        public void Type(int index, string text)
        {
            int seen = 0;
            // The predicate counts every TextBox it is asked about, so index 0 picks the first
            // text box in Find's depth-first order, 1 the second and so on; this depends on Find
            // asking once per text box, in order.
            TextBox box = Find<TextBox>(t => seen++ == index);
            Run(delegate { box.Text = text; });
        }

        /// <summary>
        /// Clicks a control that reacts to the mouse itself, such as a list label.
        /// </summary>
        public void Click(Control control)
        {
            Run(delegate
            {
                // OnMouseDown and OnMouseUp are protected, so reflection calls them to raise the
                // control's own mouse handlers without a real mouse message.
                MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                MethodInfo up = typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
                // One left click at (2, 2), inside the control's area.
                MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0);
                down.Invoke(control, new object[] { args });
                up.Invoke(control, new object[] { args });
            });
        }
    }
}
