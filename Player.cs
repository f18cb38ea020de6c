// The start: plays the Unity player's part. It builds the app's two scenes from the real classes, runs
// frames of the Engine stand-in, and takes typed lines as the user's taps and the phone's GPS.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player {
	public static GPSLogin Login;
	public static GPStracker Tracker;
	public static AvatarToGPStracker Avatar;

	public static void Main(string[] args) {
		if (args.Length > 0)
			GPSuser.Server = args[0];
		Boot();
		Console.WriteLine(Screen());
		string line;
		while ((line = Console.ReadLine()) != null) {
			try {
				Do(line);
			} catch (Exception e) {
				Console.WriteLine("? " + e.Message);
			}
			Console.WriteLine(Screen());
		}
	}

	public static void Boot() {
		// Build must be set before the first frame, because that frame builds the scene LoadScene
		// asked for.
		Engine.Build = Build;
		SceneManager.LoadScene(0);
		Engine.Frame(0.1f);
	}

	public static void Build(int scene) {
		GameObject o = new GameObject();
		Avatar = o.AddComponent<AvatarToGPStracker>();
		// Cleared on every build, so Screen can tell the scenes apart by whether Login is set.
		Login = null;
		Tracker = null;
		if (scene == 0) {
			Login = o.AddComponent<GPSLogin>();
			Login.NameInput = new InputField();
			Login.PassInput = new InputField();
			Login.DebugText = new Text();
			Login.SceneToLoad = 1;
			Avatar.SpritesToSet = new Sprite[] { new Sprite(), new Sprite(), new Sprite() };
		} else {
			Tracker = o.AddComponent<GPStracker>();
			Tracker.DebugText = new Text();
			Tracker.UploadText = new Text();
			Tracker.RetryButton = new Button();
			Tracker.StopButton = new Button();
			Avatar.AvatarImage = new Image();
			Avatar.SpritesToSet = new Sprite[0];
		}
	}

	public static void Do(string line) {
		string[] w = line.Split(' ');
		// With no space, IndexOf gives -1, so rest is the whole line.
		string rest = line.Substring(line.IndexOf(' ') + 1);
		LocationService gps = Input.location;
		switch (w[0]) {
		case "name":
			Login.NameInput.text = rest;
			break;
		case "pass":
			Login.PassInput.text = rest;
			break;
		case "login":
			Login.Submit();
			break;
		case "values":
			Login.SubmitWithValues(rest);
			break;
		case "avatar":
			Avatar.SetAvatarID(int.Parse(rest));
			break;
		case "gps":
			gps.isEnabledByUser = rest == "on";
			break;
		case "fix":
			// float.Parse follows the current culture, so under fi-FI the numbers take commas.
			gps.lastData = new LocationInfo { latitude = float.Parse(w[1]), longitude = float.Parse(w[2]), altitude = float.Parse(w[3]) };
			// A fix only brings a starting service to Running; a stopped or failed one stays as it
			// is.
			if (gps.status == LocationServiceStatus.Initializing)
				gps.status = LocationServiceStatus.Running;
			break;
		case "fail":
			gps.status = LocationServiceStatus.Failed;
			break;
		case "retry":
			// Like a tap: a button that is not interactable does nothing.
			if (Tracker.RetryButton.interactable)
				Tracker.Restart();
			break;
		case "stop":
			if (Tracker.StopButton.interactable)
				Tracker.Stop();
			break;
		case "set":
			// An unknown field name throws here, and Main prints the error.
			FieldInfo f = typeof(GPStracker).GetField(w[1]);
			f.SetValue(Tracker, Convert.ChangeType(w[2], f.FieldType));
			break;
		case "wait":
			// Ten 0.1 s frames a second, e.g. "wait 2.5" runs 25, plus the one frame every command
			// gets below.
			for (int i = (int)(float.Parse(rest) * 10); i > 0; i--)
				Engine.Frame(0.1f);
			break;
		}
		Engine.Frame(0.1f);
	}

	public static string Screen() {
		if (Login)
			return "[login] " + Login.DebugText.text;
		return "[tracker] " + Tracker.DebugText.text + "\n" + Tracker.UploadText.text + "\nRetry: " + Tracker.RetryButton.interactable
			+ ", Stop: " + Tracker.StopButton.interactable + ", avatar " + Array.IndexOf(AvatarToGPStracker.Sprites, Avatar.AvatarImage.sprite);
	}
}
