// Stand-in for the host's dialogs: each one is shown on the console and answered by the next
// line of standard input.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.StandIn
{
	public class ConsoleViewManager : IViewManager
	{
		/// <summary>Popups shown, as "title: message".</summary>
		public List<string> Popups { get; } = new List<string>();

		private static string Ask(string prompt)
		{
			Console.WriteLine("[dialog] " + prompt);
			return Console.ReadLine()?.Trim();
		}

		public void ShowOkPopup(string title, string message)
		{
			Popups.Add(title + ": " + message);
			Console.WriteLine("[popup] " + title + ": " + message);
		}

		public bool ShowOkCancelPopup(string title, string message) => Ask(title + ": " + message + " (y/n)") == "y";

		public InputDialogResult ShowExtendedInputDialog(string title, string hint, ExtendedInputDialogSettings settings)
		{
			var answer = Ask(title);
			if (string.IsNullOrEmpty(answer))
				return null;
			return settings.EnablePhone ? new InputDialogResult { PhoneNumber = answer } : new InputDialogResult { NumericString = answer };
		}

		public int ShowChooserPopup(string title, IReadOnlyList<string> items)
		{
			for (var i = 0; i < items.Count; i++)
				Console.WriteLine("  " + (i + 1) + ") " + items[i]);
			return int.TryParse(Ask(title + " (number)"), out var number) && number >= 1 && number <= items.Count ? number - 1 : -1;
		}
	}
}
