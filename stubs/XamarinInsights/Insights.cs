// Stands in for the Xamarin Insights analytics client, whose service is gone: a plain stand-in
// that sends nothing anywhere.
namespace Xamarin
{
    public static class Insights
    {
        /// <summary>Would tell the analytics service who the user is; there is no service to tell.</summary>
        public static void Identify(string uid, string key, string value)
        {
        }
    }
}
