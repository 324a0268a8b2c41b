// Android's launcher on the stand-in device: it launches the app's MainLauncher activity and prints the
// screen.
var device = new AndroidHost.AndroidDevice();
device.Launch(typeof(GalviMex.Droid.MainActivity).Assembly);
System.Console.Write(device.Screen());
