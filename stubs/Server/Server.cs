// Stand-in for the tracker server's Login.php and SaveData.php, which this project does not hold.
// Usage: Server PREFIX USERSFILE, e.g. http://127.0.0.1:8080/ stubs/Server/users.txt
// Users file: a line a user, "Username Password Name TimeBetweenUploads MaxData"; the ID is the line number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public static class TrackerServer {
	public static string[][] Users;
	public static Dictionary<int, List<string>> Points = new Dictionary<int, List<string>>();

	public static void Main(string[] args) {
		Start(args[0], args[1]);
		Console.WriteLine("Listening on " + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}

	public static void Start(string prefix, string usersFile) {
		Users = Array.ConvertAll(File.ReadAllLines(usersFile), l => l.Split(' '));
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		new Thread(() => {
			while (true) {
				HttpListenerContext c = listener.GetContext();
				string form = new StreamReader(c.Request.InputStream).ReadToEnd();
				byte[] answer = Encoding.UTF8.GetBytes(Answer(c.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(form)));
				c.Response.OutputStream.Write(answer, 0, answer.Length);
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
	}

	public static string Answer(string page, System.Collections.Specialized.NameValueCollection form) {
		if (page.EndsWith("Login.php")) {
			for (int i = 0; i < Users.Length; i++) {
				string[] u = Users[i];
				if (u[0] == form["Username"] && u[1] == form["Password"])
					return "0\n" + (i + 1) + "\n" + u[2] + "\n" + u[3] + "\n" + u[4];
			}
			return "1\nWrong username or password";
		}
		int id;
		if (!int.TryParse(form["ID"], out id) || id < 1 || id > Users.Length)
			return "2\nNo such user";
		if (!Points.ContainsKey(id))
			Points[id] = new List<string>();
		List<string> kept = Points[id];
		kept.Add(form["Lon"] + " " + form["Lat"]);
		while (kept.Count > int.Parse(form["MaxData"]))
			kept.RemoveAt(0);
		Console.WriteLine("User " + id + " points (lon lat): " + string.Join(", ", kept));
		return "0\n" + kept.Count;
	}
}
