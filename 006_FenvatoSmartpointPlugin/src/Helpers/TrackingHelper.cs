using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.ApplicationInsights.DataContracts;
using Fenvato.Core.Tracking;
using Fenvato.Smartpoint.Helpers.UI;
using Fenvato.SmartpointClient.Factories.Interfaces;
using Fenvato.Tracking.Telemetry;
using TrackingContext = Fenvato.Tracking.Telemetry.Context;

namespace Fenvato.Smartpoint.Plugin.Helpers
{
	public static class TrackingHelper
	{
		/// <summary>
		/// Takes the last word on a line ending with GTID or SET ADDRESS, case-insensitive.
		/// </summary>
		static readonly Regex gtidRegex = new Regex(@"(GTID|SET ADDRESS) (?<gtid>\w+)\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		static string gtid;

		public static string GetGtid(IDesktopFactory commandProcessor)
		{
			return GetGtid(commandProcessor.SendTerminalCommand);
		}

		public static void UpdateCurrentPcc(string newPcc)
		{
			TrackingContext.CurrentPcc = newPcc ?? String.Empty;
		}

		/// <summary>
		/// Sets the session, the start source, the GTID (read through the command processor when one is given,
		/// else the one read before) and, last as it throws for an agent who is not signed on, the terminal's PCC.
		/// </summary>
		public static void TelemetryInitialSet(TEControl teControl, StartedFrom startedFrom, Guid sessionId, IDesktopFactory commandProcessor)
		{
			TrackingContext.SessionId = sessionId.ToString();
			TrackingContext.StartedFrom = startedFrom.ToString();
			TrackingContext.Gtid = commandProcessor != null ? GetGtid(commandProcessor) : gtid;
			UpdateCurrentPcc(teControl?.Connection?.HostUserSettings?.CurrentPcc);
		}

		#region Private functions

		/// <summary>
		/// The first non-blank result is cached for the process; failures and misses return null
		/// and are retried on the next call.
		/// </summary>
		private static string GetGtid(Func<string, System.Collections.ObjectModel.ReadOnlyCollection<string>> sendTerminalCommand)
		{
			if (!string.IsNullOrWhiteSpace(gtid))
				return gtid;

			try
			{
				var answer = sendTerminalCommand("OP/WL");
				var gtidLine = answer.FirstOrDefault(t => gtidRegex.IsMatch(t));

				if (!string.IsNullOrWhiteSpace(gtidLine))
					return gtid = gtidRegex.Match(gtidLine).Groups["gtid"].Value;
			}
			catch { }

			return null;
		}
		#endregion
	}
}
