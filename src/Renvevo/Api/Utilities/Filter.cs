/*
 * Holds one JSON filter string, set once by the static constructor, asking the server to include
 * ApiUserData.
 */
namespace Renvevo.Api.Utilities
{
    public static class Filter
    {
        static Filter()
        {
            IncludeApiUserData = "{\"include\": \"ApiUserData\"}";
        }

        public static string IncludeApiUserData
        {
            get; private set;
        }
    }
}
