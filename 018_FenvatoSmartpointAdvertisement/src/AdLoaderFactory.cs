/*
 * Hands out AdLoader instances that all share the one IAdProvider given at construction; the
 * internal constructor leaves it null.
 */
namespace Fenvato.Smartpoint.Advertisement
{
    public class AdLoaderFactory
    {
        private readonly IAdProvider _provider;

        internal AdLoaderFactory()
        {
        }

        public AdLoaderFactory(IAdProvider provider)
        {
            _provider = provider;
        }

        public virtual AdLoader CreateLoader()
        {
            return new AdLoader(_provider);
        }
    }
}
