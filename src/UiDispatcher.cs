using System;
using System.Threading;
using Resto.Front.Api;

namespace LormeDor.Plugins.Front.Ixvania
{
	/// <summary>
	/// Runs a window on its own STA thread and waits until it closes, so the caller reads the
	/// window's result afterwards.
	/// </summary>
	public static class UiDispatcher
	{
		/// <summary>
		/// An exception in the window is logged, not thrown.
		/// </summary>
		public static void DispatcherCallback(Action action)
		{
			var thread = new Thread(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					PluginContext.Log.Error("Ошибка в окне плагина", e);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}
	}
}
