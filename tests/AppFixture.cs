using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// Starts the program once, through its own start method, on a UI thread of its own that runs
	/// the message loop; tests run their UI work on that thread through Run.
	/// </summary>
	public class AppFixture : IDisposable
	{
		private readonly Thread m_Thread;
		public IxnelixApplication App { get; private set; }

		/// <summary>Exceptions that reached the message loop unhandled.</summary>
		public readonly System.Collections.Generic.List<Exception> Errors = new System.Collections.Generic.List<Exception>();

		public AppFixture()
		{
			ManualResetEvent ready = new ManualResetEvent(false);
			Exception failure = null;
			m_Thread = new Thread(() =>
			{
				System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
				System.Windows.Forms.Application.ThreadException += (s, e) => Errors.Add(e.Exception);
				try
				{
					App = IxnelixApplication.Start();
				}
				catch (Exception e)
				{
					failure = e;
				}
				ready.Set();
				if (App != null)
					System.Windows.Forms.Application.Run(App.AceBar);
			});
			m_Thread.SetApartmentState(ApartmentState.STA);
			m_Thread.IsBackground = true;
			m_Thread.Start();
			ready.WaitOne();
			if (failure != null)
				throw new InvalidOperationException("The program did not start", failure);
		}

		public void Run(Action action)
		{
			Run<object>(() => { action(); return null; });
		}

		/// <summary>
		/// Runs func on the UI thread. A window left open modal past a minute is cancelled, so that
		/// a test that fails while a dialog is up fails alone instead of holding up the rest.
		/// </summary>
		public T Run<T>(Func<T> func)
		{
			if (!App.AceBar.InvokeRequired)
				return func();
			if (!m_Thread.IsAlive)
				throw new InvalidOperationException("The UI thread has ended");
			IAsyncResult result = App.AceBar.BeginInvoke(func);
			if (!result.AsyncWaitHandle.WaitOne(60000))
			{
				App.AceBar.BeginInvoke((Action)(() =>
				{
					foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
						if (form.Modal)
							form.DialogResult = DialogResult.Cancel;
				}));
				if (!result.AsyncWaitHandle.WaitOne(10000))
					throw new TimeoutException("The UI thread did not come back");
			}
			return (T)App.AceBar.EndInvoke(result);
		}

		/// <summary>
		/// Runs action on the UI thread and answers each modal window it opens, in turn, with the
		/// next answer: the text of the button to click, or "value=>button" to type value in the
		/// window's first text box first. Returns the answers left unused.
		/// </summary>
		public int RunAnswering(Action action, params string[] answers)
		{
			return Run(() =>
			{
				Queue<string> queue = new Queue<string>(answers);
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
					{
						if (!form.Modal || queue.Count == 0 || !form.Visible)
							continue;
						string[] parts = queue.Peek().Split(new[] { "=>" }, StringSplitOptions.None);
						Button button = Find<Button>(form, b => b.Text == parts[parts.Length - 1]);
						if (button == null)
							continue;
						queue.Dequeue();
						if (parts.Length > 1)
							Find<TextBox>(form, t => true).Text = parts[0];
						button.PerformClick();
					}
				};
				timer.Start();
				try
				{
					action();
				}
				finally
				{
					timer.Dispose();
				}
				return queue.Count;
			});
		}

		/// <summary>The first control of type T under root that fits.</summary>
		public static T Find<T>(Control root, Func<T, bool> fits) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				T found = child as T;
				if (found != null && fits(found))
					return found;
				found = Find(child, fits);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Lets the message loop handle what is pending (timers, layout, paint).</summary>
		public void Pump(int milliseconds = 200)
		{
			Thread.Sleep(milliseconds);
			Run(() => System.Windows.Forms.Application.DoEvents());
		}

		/// <summary>Whether the UI thread ends within the time given.</summary>
		public bool Ended(int milliseconds)
		{
			return m_Thread.Join(milliseconds);
		}

		/// <summary>Disposes the program's windows on the UI thread and ends its message loop.</summary>
		public void Dispose()
		{
			Run(() =>
			{
				List<Form> forms = new List<Form>(System.Windows.Forms.Application.OpenForms.Cast<Form>());
				forms.AddRange(App.WindowCollection);
				foreach (Form form in forms)
				{
					if (form == App.AceBar || form.IsDisposed)
						continue;
					try
					{
						form.Dispose();
					}
					catch (Exception e)
					{
						Console.WriteLine("Disposing {0}: {1}", form, e);
					}
				}
			});
			// Mono finalizes what is left at shutdown, when the X connection is gone: finalize the
			// discarded controls now, while it is open.
			for (int i = 0; i < 3; i++)
			{
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			Run(() =>
			{
				App.AceBar.Dispose();
				System.Windows.Forms.Application.ExitThread();
			});
			m_Thread.Join(5000);
		}
	}

	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<AppFixture>
	{
	}
}
