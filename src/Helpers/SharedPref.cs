/*
 * A small wrapper for typed reads and writes on Application.Current.Properties, with each write
 * saved to storage.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvetec.Helpers
{
    public class SharedPref
    {
        public static async Task SaveApplicationProperty<T>(string key, T value)
        {
            // The in-memory value is set before the first await, so a caller that doesn't await
            // still reads the new value straight away.
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        public static T LoadApplicationProperty<T>(string key)
        {
            var x = Application.Current.Properties[key];
            // The type argument must match the stored type: a value saved as bool can't be loaded
            // as string.
            return (T)x;
        }

        public static bool IsContains(string key)
        {
            return Application.Current.Properties.ContainsKey(key);
        }
    }
}
