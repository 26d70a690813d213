/*
 * Gets a session token for an email by sending a terminal command through the UI helper and
 * reading the token out of the terminal's reply. Retrieve builds the command,
 * ExecuteTerminalCommand sends it and turns any exception into an empty reply, and ParseResponse
 * joins the reply lines and takes the text after the first '/'. A blank email, an empty reply and
 * a reply without a separator all end with Retrieve returning an empty string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Utility;
using Fenvato.TravelData;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    internal class ByPassLoginSessionTokenRetriever : ISessionTokenRetriever
    {
        /// <summary>
        /// Shared 'not found' result that ParseResponse returns for a null reply, an empty reply,
        /// or one without a separator.
        /// </summary>
        private static readonly Tuple<bool, string> EmptyToken = Tuple.Create(false, string.Empty);
        /// <summary>
        /// Fallback reply when the terminal call throws, so callers get an empty collection and
        /// parse nothing.
        /// </summary>
        private static readonly string[] EmptyResponse = Array.Empty<string>();
        /// <summary>
        /// A reply line that is only this marker once trimmed is dropped before the lines are
        /// joined.
        /// </summary>
        private const string NewLineStartIndicator = ">";
        private const char TokenSeparator = '/';

        private readonly IUIHelperWrapper uiHelper;

        public ByPassLoginSessionTokenRetriever(IUIHelperWrapper uiHelper)
        {
            this.uiHelper = uiHelper;
        }

        public string Retrieve(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                Tracing.LogInformation("Email is null or empty, email is needed for hybrid cloud access");
                return string.Empty;
            }

            var command = CommandToRetrieveSessionToken(email);
            // ToList copies the reply into a mutable list, which ParseResponse needs because it
            // removes marker lines in place.
            var response = ExecuteTerminalCommand(command).ToList();

            (bool isTokenFound, string sessionToken) = ParseResponse(response);
            if (isTokenFound)
            {
                Tracing.LogInformation("Session Token found");
                return sessionToken;
            }

            Tracing.LogInformation("Session Token not found");
            return string.Empty;
        }

        private Tuple<bool, string> ParseResponse(List<string> response)
        {
            if (response == null) return EmptyToken;
            if (!response.Any()) return EmptyToken;
            // Dropping prompt-only lines keeps a lone '>' from being glued into the token text
            // when the lines are joined.
            response.RemoveAll(l => l?.Trim() == NewLineStartIndicator);

            var concatenatedResponse = string.Join(string.Empty, response);
            Tracing.LogInformation($"Response received ({concatenatedResponse.Length} characters)");

            var sessionTokenFound = concatenatedResponse.Contains(TokenSeparator);
            if (!sessionTokenFound)
            {
                Tracing.LogInformation($"Response does not contains Token seperator {TokenSeparator}");
                return EmptyToken;
            }

            Tracing.LogInformation($"Response contains Token seperator {TokenSeparator}");
            var parts = concatenatedResponse.Split(TokenSeparator);

            // Only the segment between the first and second '/' is used: lines ["ABC/TOK123 ",
            // ">"] join to "ABC/TOK123 ", split into ["ABC", "TOK123 "], and the trimmed result is
            // "TOK123". "A/B/C" would give "B". Because the separator was found, the split has at
            // least two parts.
            return Tuple.Create(true, parts[1]?.Trim());
        }

        private IReadOnlyCollection<string> ExecuteTerminalCommand(string command)
        {
            IReadOnlyCollection<string> response = EmptyResponse;
            try
            {
                Tracing.LogInformation("Executing terminal command: " + command);
                response = uiHelper.SendTerminalCommand(command);
            }
            catch (DesktopUserNotSignedOnException exception)
            {
                // Not being signed on is logged and also written to the debug output; either catch
                // leaves response as the empty array.
                Tracing.LogError(exception, "An error occurred while trying to execute terminal command: " + command);
                Debug.WriteLine(exception.Message);
            }
            catch (Exception exception)
            {
                Tracing.LogError(exception, $"An error occurred while trying to execute terminal command: {command}");
            }

            return response;
        }

        private static string CommandToRetrieveSessionToken(string email)
        {
            var command = TerminalCommand.ToRetrieveSessionToken(email);
            Tracing.LogInformation("Retrieve Session Token Command: " + command);
            return command;
        }
    }
}
