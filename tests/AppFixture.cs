using System;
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
			App.AceBar.Invoke(action);
		}

		public T Run<T>(Func<T> func)
		{
			return (T)App.AceBar.Invoke(func);
		}

		/// <summary>Lets the message loop handle what is pending (timers, layout, paint).</summary>
		public void Pump(int milliseconds = 200)
		{
			Thread.Sleep(milliseconds);
			Run(() => System.Windows.Forms.Application.DoEvents());
		}

		/// <summary>Disposes the program's windows on the UI thread and ends its message loop.</summary>
		public void Dispose()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Run(() =>
			{
				foreach (Form form in new System.Collections.Generic.List<Form>(System.Windows.Forms.Application.OpenForms.Cast<Form>()))
				{
					if (form != App.AceBar)
						form.Dispose();
				}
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
