using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>A user at the screen: answers a dialog the code shows, on the dialog's own thread.</summary>
    internal static class User
    {
        /// <summary>
        /// Waits (a minute at most) for a shown form of type T, then acts on it once. The task ends
        /// with what the act threw (the form is then closed) or with no form shown.
        /// </summary>
        public static Task Answers<T>(Action<T> act) where T : Form
        {
            TaskCompletionSource<bool> answered = new TaskCompletionSource<bool>();
            Thread user = new Thread(() =>
            {
                T form = null;
                for (DateTime end = DateTime.Now.AddMinutes(1); form == null && DateTime.Now < end; Thread.Sleep(1))
                {
                    try
                    {
                        form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.IsHandleCreated && f.Visible);
                    }
                    catch (InvalidOperationException)
                    {
                        // the open forms changed while they were read
                    }
                }
                if (form == null)
                {
                    answered.SetException(new TimeoutException("No " + typeof(T).Name + " was shown."));
                    return;
                }
                // Mono loads and shows a visible form when its window is mapped: the user waits
                // for that (Shown), as the form's Load would undo what was done before it.
                ManualResetEvent shown = new ManualResetEvent(false);
                form.Invoke(new Action(() => form.Shown += (sender, e) => shown.Set()));
                shown.WaitOne(TimeSpan.FromSeconds(5));
                form.Invoke(new Action(() =>
                {
                    try
                    {
                        act(form);
                        answered.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        answered.SetException(ex);
                        form.Close();
                    }
                }));
            });
            user.IsBackground = true;
            user.Start();
            return answered.Task;
        }

        /// <summary>
        /// After the dialog closed: the answer was given, and what it threw is thrown here (on
        /// this thread, which owns the dialog).
        /// </summary>
        public static void Answered(Task answer)
        {
            Xunit.Assert.True(answer.IsCompleted, "The dialog was not shown.");
            answer.GetAwaiter().GetResult();
        }

        /// <summary>The control of that name on the form.</summary>
        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
