// Stand-in for the Hotel Retail library's deployment environments.
namespace Fenvato.Core
{
    public enum EnvironmentConfiguration
    {
        Development,
        Production
    }
}
