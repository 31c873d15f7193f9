// Stand-in for the maker's Lib.AsposeLicense, which cannot be had here. It holds no key.
namespace Lib
{
    public static class AsposeLicense
    {
        public static string Get()
        {
            return string.Empty;
        }
    }
}
