/*
 * Holds one audio device's id, host API name and display name; all three can be changed after
 * construction.
 */
namespace Dashboard
{
    public class AudioDevice
    {
        public AudioDevice(int id, string hostApiName, string displayName)
        {
            Id = id;
            DisplayName = displayName;
            HostApiName = hostApiName;
        }

        public int Id { get; set; }
        public string HostApiName { get; set; }
        public string DisplayName { get; set; }

        public string UniqueName
        {
            get
            {
                // For example, "MME" and "Mic" give "MME|Mic", so devices with the same name under
                // different host APIs get different keys.
                return HostApiName + "|" + DisplayName;
            }
        }
    }
}
