using Fenvato.Smartpoint.Enterprise.Model;
using Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.QuialityCheck;

namespace Fenvato.Smartpoint.Plugins.PnrAssist.PnrCreation.Interfaces
{
    /// <summary>
    /// Interface of the Quality manager
    /// </summary>
    public interface IQualityCheckManager
    {
        /// <summary>
        /// Shows the quality check window.
        /// </summary>
        /// <param name="accountActivity">Account activity.</param>
        /// <param name="activityManager">ActivityManager</param>
        /// <param name="formActionManager">FormActionManager</param>
        void ShowQualityCheckWindow(AccountActivity accountActivity, IActivityManager activityManager, IFormActionManager formActionManager, string trigger);
    }
}
