namespace Fenvato.Smartpoint.Plugins.LccInterceptor
{
    /// <summary>
    /// What the extras mask (ZFCE1) offered: chargeable extras, none (LCCERR100), or none until the names are sent (LCCERR41).
    /// </summary>
    internal enum ExtrasFoundEnum
    {
        Extras,
        NoExtras,
        ErrorNamesNeeded
    }
}
