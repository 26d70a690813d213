/*
 * Finds the signed-on agent's email address by reading the agent's sign-on information, sending a
 * terminal command built from it, and scanning the reply lines for an email pattern. Retrieve
 * drives these steps. Failures reading the sign-on or running the terminal command are logged and
 * turned into empty values, so those calls do not throw out of Retrieve. The scan runs at most
 * twice: first on the lines as they are, then with '//' and double backslashes rewritten to '@'.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Fenvato.Smartpoint.HybridCommonModule.Interfaces;
using Fenvato.Smartpoint.Helpers;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Interfaces;
using Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Utility;

namespace Fenvato.Smartpoint.Plugins.NdcIntegrationPlugin.Implementations
{
    internal class EmailRetriever : IEmailRetriever
    {
        /// <summary>
        /// Reply used when the terminal call throws, so the scan finds nothing and Retrieve returns
        /// an empty string.
        /// </summary>
        private static readonly string[] EmptyEmails = Array.Empty<string>();
        /// <summary>
        /// Identity transform for the first, unmodified scan.
        /// </summary>
        private static readonly Func<string, string> NoTransform = input => input;
        /// <summary>
        /// Matches a local part of letters, digits and ._%+-, then '@', then a domain of letters,
        /// digits, dots and hyphens, ending in a dot and at least two letters.
        /// </summary>
        private const string EmailRegex = @"[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}";

        private readonly IUIHelperWrapper uiHelper;

        public EmailRetriever(IUIHelperWrapper uiHelper)
        {
            this.uiHelper = uiHelper;
        }

        public string ReplaceSpecialCharacters(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var regexPattern = @"(//|\\\\|@)";
            var replacement = "@";
            return Regex.Replace(input, regexPattern, replacement);
        }

        public string Retrieve()
        {
            Tracing.LogInformation("Retrieving Email");
            var currentUser = TryCurrentUser();
            // A blank sign-on, including the empty string TryCurrentUser returns after an
            // exception, stops here before any terminal command is sent.
            if (string.IsNullOrEmpty(currentUser))
            {
                Tracing.LogInformation("Current User is empty. Returning empty email");
                return string.Empty;
            }

            var command = CommandToFetchEmail(currentUser);
            var response = ExecuteTerminalCommand(command);

            return GetAgentEmailFrom(response);
        }

        private IReadOnlyCollection<string> ExecuteTerminalCommand(string command)
        {
            try
            {
                Tracing.LogInformation("Executing terminal command: " + command);
                return uiHelper.SendTerminalCommand(command);
            }
            catch (Exception exception)
            {
                Tracing.LogError(exception, $"An error occurred while trying to execute terminal command: {command}");
                return EmptyEmails;
            }
        }

        /// <summary>
        /// The rewritten scan runs only when the plain scan finds nothing; an empty string from
        /// both means no address was found.
        /// </summary>
        private string GetAgentEmailFrom(IReadOnlyCollection<string> textCollection)
        {
            var email = TryGetEmail(textCollection, NoTransform);
            if (!string.IsNullOrEmpty(email))
            {
                Tracing.LogInformation("Email found : " + email);
                return email;
            }

            Tracing.LogInformation("Email not found in the response. Trying to replace special characters and search again.");
            return TryGetEmail(textCollection, ReplaceSpecialCharacters);
        }

        /// <summary>
        /// Lines are checked in reply order and the first match in the first matching line is
        /// returned, so later lines are never examined.
        /// </summary>
        private string TryGetEmail(IReadOnlyCollection<string> textCollection, Func<string, string> transformTextItem)
        {
            var emailRegex = new Regex(EmailRegex);
            foreach (var line in textCollection)
            {
                var match = emailRegex.Match(transformTextItem(line));
                if (match.Success)
                {
                    Tracing.LogInformation("Email found: " + match.Value);
                    return match.Value;
                }
            }

            return string.Empty;
        }

        private string TryCurrentUser()
        {
            // Any exception from reading sign-on information is logged and becomes an empty user,
            // which Retrieve treats as no email.
            try
            {
                return CurrentUser();
            }
            catch (Exception exception)
            {
                Tracing.LogError(exception, "An error occurred while trying to get current user");
                return string.Empty;
            }
        }

        private string CurrentUser()
        {
            var currentUser = uiHelper.GetAgentSignOnInformation();
            Tracing.LogInformation($"Current User: {currentUser}");
            return currentUser;
        }

        private static string CommandToFetchEmail(string currentUser)
        {
            var command = TerminalCommand.ToFetchEmailFor(currentUser);
            Tracing.LogInformation("Retrieving Email Terminal Command: " + command);
            return command;
        }
    }
}
