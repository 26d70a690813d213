/*
 * Hands out one shared ad controller, created lazily on first call with a remote ad provider and
 * translator behind its loader factory. Both overloads clear the point-of-sale city, country and
 * state/province keys from the controller's current context before returning it. The profile
 * overload also registers the Teaser format and merges profile-derived defaults into the context
 * without dispatching a request.
 */
using Fenvato.Smartpoint.Advertisement.Search;
using Fenvato.Smartpoint.Common;
using Fenvato.Smartpoint.Helpers.UI;

namespace Fenvato.Smartpoint.Advertisement
{
    /// <summary>
    /// Static method class for creating instances of ad controllers.
    /// </summary>
    public static class AdControllerFactory
    {
        /// <summary>
        /// Null until the first GetController call of either overload; every later call returns
        /// this same instance.
        /// </summary>
        private static IAdController _globalController;

        public static IAdController GetController()
        {
            if (_globalController == null)
            {
                _globalController = new AdController(new AdLoaderFactory(new RemoteAdProvider(new AdTranslator())));
            }

            _globalController.ResetAgentContextDefaults();
            return _globalController;
        }

        public static IAdController GetController(HostUserSettings profile)
        {
            if (_globalController == null)
            {
                _globalController = new AdController(new AdLoaderFactory(new RemoteAdProvider(new AdTranslator())));
            }

            // Teaser is registered whichever overload created the controller; registering it again
            // changes nothing.
            _globalController.RegisterAdFormat(AdFormat.Teaser);

            _globalController.ResetAgentContextDefaults();
            // Runs after the reset, so point-of-sale keys that the new profile cannot fill are
            // left out rather than kept from an earlier profile.
            _globalController.UpdateContext(AdContextInterpreter.PopulateContextDefaults(profile), false);

            return _globalController;
        }

        public static void ReleaseTerminalController()
        {
        }
    }
}
