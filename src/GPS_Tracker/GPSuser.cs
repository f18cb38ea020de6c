using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The fields are static, so login data survives loading the tracker scene.
/// </summary>
public class GPSuser:MonoBehaviour {

	// This script holds & login in GPS users. Skip to the LogIn method

	//Stores data of logged in GPS user
	public static int ID = 0;
	public static string Name = "";
	public static string LoginState = "";
	public static float TimeBetweenUploads = 0f;

	public static int MaxData = 10;

	public static string Server = "https://tracker.example/Database/GPStracker/"; //Base address of Login.php and SaveData.php

	public static bool LoginIsDone = false;

	public IEnumerator LogIn(string Username, string Password) {
		//Create logging in form, then check if return value from Login.php is not 0
		Debug.Log("Loggin in");
		WWWForm form = new WWWForm();
		form.AddField("Username",Username);
		form.AddField("Password",Password);
		UnityWebRequest www = UnityWebRequest.Post(Server + "Login.php",form);
		yield return www.SendWebRequest();
		string[] returnarray = www.downloadHandler.text.Split('\n');
		// A success reply is expected line by line as "0", ID, name, seconds between uploads and
		// max data points.
		if (returnarray[0] == "0") {
			ID = int.Parse(returnarray[1]);
			Name = returnarray[2];
			// Invariant culture makes "2.5" parse as 2.5 on any locale.
			TimeBetweenUploads = float.Parse(returnarray[3], CultureInfo.InvariantCulture);
			MaxData = int.Parse(returnarray[4]);
			Debug.Log("Login Succesful, " + Name);
			LoginState = "Login Succesful, " + Name;
		} else {
			Debug.Log("Login Failed: " + www.downloadHandler.text);
			LoginState = "Login Failed: " + www.downloadHandler.text;
		}
		// Set on both outcomes so that GPSLogin stops waiting.
		LoginIsDone = true;
	}

	/// <summary>
	/// An ID of 0 means not logged in, so a server-sent ID of 0 also counts as a failed login.
	/// </summary>
	public static bool LoggedIn() {
		if(ID != 0)
			return true;
		else
			return false;
	}
}
