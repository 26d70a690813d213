/*
 * Contract for a view model that exposes a single shopping option model, which can be read or
 * replaced through ShoppingOption.
 */
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Models;
using Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.ViewModels;

namespace Fenvato.Smartpoint.FocalpointShopping.Module.ContentBroker.Interfaces
{
    /// <summary>
    /// Defines the <see cref="IShoppingOptionViewModel" />.
    /// </summary>
    public interface IShoppingOptionViewModel
    {
        ShoppingOptionModel ShoppingOption { get; set; }
    }
}
