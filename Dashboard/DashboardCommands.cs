/*
 * Declares five static RoutedCommand objects. Each is created once, so WPF command bindings and
 * handlers anywhere in the program can match the same instance.
 */
namespace Dashboard
{
	using System.Windows.Input;

	public static class DashboardCommands
	{
		public static RoutedCommand UploadToWarehouse = new RoutedCommand();
		public static RoutedCommand ShowSettings = new RoutedCommand();
		public static RoutedCommand ShowRealtimeGraph = new RoutedCommand();
		
		public static RoutedCommand CaptureFromDongle = new RoutedCommand();
		public static RoutedCommand CaptureFromSoundCard = new RoutedCommand();
	}
}
