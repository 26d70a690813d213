// Stand-in for the host's hybrid (web) plug-in module: the embedded browser of a hybrid plug-in's window.
namespace Fenvato.Smartpoint.HybridCommonModule.Interfaces
{
    public interface IWpfWebBrowserAdapter
    {
        string Address { get; }

        void ExecuteScriptAsync(string methodName, params object[] args);
    }
}
