using AudioLib;

namespace Dashboard
{
    /// <summary>
    /// Data source that decodes live audio from a soundcard or, with stereo input, from the dongle.
    /// Frames are handed on, and the decoder stopped, as for a recorded file.
    /// </summary>
    public class AudioDeviceDataCollect : AudioFileDataCollect
    {
        private bool isDongle;

        public AudioDeviceDataCollect(bool isDongle)
        {
            this.isDongle = isDongle;
        }

        public override bool Initialise(AudioDevice inputDevice, AudioDevice outputDevice)
        {
            return base.Initialise() && Decode.Initialize() && Decode.Start(inputDevice.Id, outputDevice.Id, isDongle, isDongle);
        }
    }
}
