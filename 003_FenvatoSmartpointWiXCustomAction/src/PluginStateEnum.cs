/*
 * Lists plugin states; NeverUpdated is 0, so a default-initialized value reads as it.
 */
namespace Fenvato.Smartpoint.WiX.CustomActions
{
    public enum PluginStateEnum
    {
        NeverUpdated = 0,
        Enabled = 1,
        Disabled = 2
    };
}
