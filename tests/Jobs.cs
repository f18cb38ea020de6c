using System.Globalization;
using UnityEngine;
using Xunit;

public class Jobs {
	static Jobs() {
		// The server starts once for all tests, on the address GPSuser posts to; the users file
		// path is relative to where the tests run.
		GPSuser.Server = "http://127.0.0.1:18080/";
		TrackerServer.Start(GPSuser.Server, "../../../../stubs/Server/users.txt");
	}

	public Jobs() {
		// Statics outlive a test, so each test starts with a fresh GPS, no ID, no stored points
		// and scene 0.
		Input.location = new LocationService();
		GPSuser.ID = 0;
		TrackerServer.Points.Clear();
		Player.Boot();
	}

	static string Run(params string[] lines) {
		foreach (string line in lines)
			Player.Do(line);
		return Player.Screen();
	}

	//Logs alice in with the GPS on, so that the tracker starts and waits for a fix
	static string Track(params string[] lines) {
		Run("gps on", "values alice[STOP]secret", "wait 2");
		return Run(lines);
	}

	[Fact]
	public void LogIn() {
		Assert.Equal("[login] Login Failed: 1\nWrong username or password", Run("name alice", "pass nope", "login", "wait 2"));
		Run("pass secret", "login", "wait 2");
		Assert.Equal("Login Succesful, Alice", GPSuser.LoginState);
		Assert.Equal(5f, GPSuser.TimeBetweenUploads);
		Assert.Equal(3, GPSuser.MaxData);
		Assert.NotNull(Player.Tracker);
	}

	[Fact]
	public void LogInWithValues() {
		// fi-FI writes decimals with a comma, so getting 2.5 shows the login answer is read the
		// same in any culture.
		CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
		Run("values bob[STOP]hunter2", "wait 2");
		Assert.Equal("Bob", GPSuser.Name);
		Assert.Equal(2, GPSuser.ID);
		Assert.Equal(2.5f, GPSuser.TimeBetweenUploads);
		Assert.NotNull(Player.Tracker);
	}

	[Fact]
	public void StartTracking() {
		Track("wait 1");
		Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);
		Assert.False(Player.Tracker.StopButton.interactable);
		Run("fix 60.17 24.94 12", "wait 1");
		Assert.True(Player.Tracker.StopButton.interactable);
	}

	[Fact]
	public void ShowPosition() {
		string screen = Track("set NewDebug false", "fix 60.17 24.94 12", "wait 1");
		Assert.StartsWith("[tracker] Lon = 24.94\nLat = 60.17\nAlt = 12\nUpload Succesful: 0\n1 4.00\n", screen);
	}

	[Fact]
	public void Upload() {
		CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
		Track("fix 60,17 24,94 12", "wait 6");
		Assert.Equal(2, TrackerServer.Points[1].Count);
		Run("fix 61 25 0", "wait 11");
		// Typed with commas, yet stored with dots; MaxData 3 has dropped the oldest of the four
		// points.
		Assert.Equal(new string[] { "24.94 60.17", "25 61", "25 61" }, TrackerServer.Points[1]);
		Assert.StartsWith("Upload Succesful: 0\n3 ", Player.Tracker.UploadText.text);
		// No user has ID 9, so the server answers with code 2.
		GPSuser.ID = 9;
		Run("wait 5");
		Assert.StartsWith("Upload Failed: 2\nNo such user ", Player.Tracker.UploadText.text);
	}

	[Fact]
	public void GPSOffOrStopped() {
		Assert.StartsWith("[tracker] GPS Disabled", Track("fix 1 2 3", "set NewDebug false", "gps off"));
		Assert.True(Player.Tracker.RetryButton.interactable);
		Assert.StartsWith("[tracker] GPS Serivice Stopped", Run("gps on"));
		Run("set AutoResetAndQuitOnStop true", "gps off", "wait 3");
		Assert.Single(Engine.routines);
	}

	[Fact]
	public void Stop() {
		Assert.StartsWith("[tracker] GPS pysäytetty\nGPS Serivice Stopped", Track("fix 1 2 3", "wait 1", "stop"));
		Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
		Assert.True(Player.Tracker.RetryButton.interactable);
	}

	[Fact]
	public void Retry() {
		Assert.StartsWith("[tracker] GPS ei käynnistynyt\n", Track("fail", "wait 2"));
		Run("retry", "fix 1 2 3", "wait 1");
		Assert.True(Player.Tracker.StopButton.interactable);
		Assert.False(Player.Tracker.RetryButton.interactable);
	}

	[Fact]
	public void Avatar() {
		Sprite[] choices = Player.Avatar.SpritesToSet;
		// The avatar picked in the login scene must still show once the tracker scene is built.
		Run("avatar 2", "values alice[STOP]secret", "wait 2");
		Assert.Same(choices[2], Player.Avatar.AvatarImage.sprite);
	}

	[Fact]
	public void DisabledTextsInFinnishAndEnglish() {
		// The Finnish texts show while NewDebug keeps its value; setting it false gives the
		// English ones.
		Assert.StartsWith("[tracker] GPS ei ole päällä\n", Run("values alice[STOP]secret", "wait 2"));
		Assert.True(Player.Tracker.RetryButton.interactable);
		Assert.StartsWith("[tracker] GPS Disabled\n", Run("set NewDebug false"));
	}

	[Fact]
	public void WaitForeverThenMaxWait() {
		Track("wait 40");
		Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);
		// With WaitForever off and MaxWait 3, the wait is still running 2 s after the retry and
		// has ended by 4 s.
		Run("fail", "wait 1", "set NewDebug false", "set WaitForever false", "set MaxWait 3", "retry", "wait 2");
		Assert.False(Player.Tracker.RetryButton.interactable);
		Assert.StartsWith("[tracker] GPS took too long to start\n", Run("wait 2"));
		Assert.True(Player.Tracker.RetryButton.interactable);
	}

	[Fact]
	public void AutoResetRestartsAndQuitsOnStop() {
		Track("set AutoResetAndQuitOnStop true", "fail", "wait 2");
		Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);
		Assert.False(Player.Tracker.RetryButton.interactable);
		Run("fix 1 2 3", "wait 1", "stop", "wait 1");
		// Tracker is null once the login scene has been built again.
		Assert.Null(Player.Tracker);
	}
}
