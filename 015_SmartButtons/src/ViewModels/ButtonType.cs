/*
 * Button ownership kinds, personal or office; personal is the default 0.
 */
namespace SmartButtons.ViewModels
{
    public enum ButtonType { personal, office };
}
