using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GPSLogin:MonoBehaviour {

	public InputField NameInput;
	public InputField PassInput;
	public int SceneToLoad;
	public Text DebugText;

	public void Submit() {
		StartCoroutine(SubmitEnumerator());
	}

	/// <summary>
	/// A null Name or Pass falls back to the input fields. LoginIsDone is cleared first so a
	/// previous login cannot end the wait early.
	/// </summary>
	public IEnumerator SubmitEnumerator(string Name = null, string Pass = null) {
		GPSuser.LoginIsDone = false;
		GPSuser user;
		if (gameObject.GetComponent<GPSuser>()) {
			user = gameObject.GetComponent<GPSuser>();
		} else {
			user = gameObject.AddComponent<GPSuser>();
		}
		if (Name == null || Pass == null) {
			StartCoroutine(user.LogIn(NameInput.text,PassInput.text));
		} else {
			StartCoroutine(user.LogIn(Name,Pass));
		}
		// Polled once per second, so the scene load can lag the reply by up to a second.
		while(!GPSuser.LoginIsDone) {
			yield return new WaitForSeconds(1);
		}
		if(GPSuser.LoggedIn()) {
			SceneManager.LoadScene(SceneToLoad);
		}
	}

	public void SubmitWithValues(string Values) {
		// Expects "name[STOP]password". Without the separator, Value[1] is out of range.
		string[] Value = Values.Split(new string[] { "[STOP]" }, System.StringSplitOptions.None);
		StartCoroutine(SubmitEnumerator(Value[0],Value[1]));
	}

	public void Update() {
		if (DebugText) {
			DebugText.text = GPSuser.LoginState;
		}
	}
}
