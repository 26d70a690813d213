/*
 * Holds an empty helper class that has only a parameterless constructor.
 */
namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Helpers
{
    public class ClientFileHelper
    {
        public ClientFileHelper()
        {
        }
    }
}
