using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Polls the device location service and uploads the position every GPSuser.TimeBetweenUploads
/// seconds while it runs. Failures either enable RetryButton or restart automatically after a
/// second.
/// </summary>
public class GPStracker:MonoBehaviour {
	//Main GPStracker script, Go through each line carefully!
	private float UploadTime;
	private int Wait;

	public int MaxWait = 30;
	public bool WaitForever = true;
	public bool AutoResetAndQuitOnStop = false;

	//NEED TO MANUALLY ADD ANDROIDMANIFEST.XML TO /ASSETS/Plugins/Android/ AND ADD CUSTOM PERMISSIONS TO PLAYERSETTINGS FOR IT TO WORK. "android.permission.ACCESS_FINE_LOCATION","android.permission.INTERNET"

	public bool DoDebug = true;	//Do you want to use Debugging?
	public bool NewDebug = true; //Finnish
	[Header("Debug")]
	public Text DebugText;	//Where you want to output the debug
	public Text UploadText;

	private string UploadString = "Upload Debug";

	public Button RetryButton;
	public Button StopButton;

	/// <summary>
	/// Also re-run by Restart and by the failure paths. Resetting UploadTime to 0 makes the first
	/// upload start one frame after the service is running, once the countdown drops below zero.
	/// </summary>
	public IEnumerator Start() {
		if (StopButton)
			StopButton.interactable = false;

		if (UploadText) {
			UploadText.text = UploadString + " " + UploadTime;
		}

		if (RetryButton)
			RetryButton.interactable = false;

		UploadTime = 0;

		Wait = MaxWait;

		if (Input.location.isEnabledByUser) //Check if player wants to use GPS
			{

				Input.location.Start();

				// With WaitForever the MaxWait limit is ignored. Otherwise this waits at most
				// MaxWait real-time seconds, unaffected by Time.timeScale.
				while (Input.location.status == LocationServiceStatus.Initializing && (Wait > 0 || WaitForever)) {
					yield return new WaitForSecondsRealtime(1);
					Wait--;
				}
				if (Input.location.status == LocationServiceStatus.Failed) {
					if (DoDebug && DebugText)
						{
							if (NewDebug) {
								DebugText.text = "GPS ei käynnistynyt";
							} else {
								DebugText.text = "GPS failed to start";
							}
						}
					// Without a RetryButton, or with AutoResetAndQuitOnStop, a new Start coroutine
					// is launched after one second and this one ends.
					if (RetryButton && !AutoResetAndQuitOnStop)
						RetryButton.interactable = true;
					else
						{
							yield return new WaitForSeconds(1f);
							StartCoroutine(Start());
						}
				} else if (Input.location.status == LocationServiceStatus.Initializing) {
					if (DoDebug && DebugText) {
						if (NewDebug) {
							DebugText.text = "GPS ei käynnistynyt tarpeen nopeasti";
						} else {
							DebugText.text = "GPS took too long to start";
						}
					}
					if (RetryButton && !AutoResetAndQuitOnStop)
						RetryButton.interactable = true;
					else
						{
							yield return new WaitForSeconds(1f);
							StartCoroutine(Start());
						}
				} else if (Input.location.status == LocationServiceStatus.Running && StopButton)
					StopButton.interactable = true;
			} else {

				if (DoDebug && DebugText)
					{
						if (NewDebug) {
							DebugText.text = "GPS ei ole päällä";
						} else {
							DebugText.text = "GPS disabled";
						}
					}


				if (Application.platform == RuntimePlatform.Android)
					{
						// Asks for the permission so that a later retry can find location enabled.
						Permission.RequestUserPermission(Permission.FineLocation);
					}

				if (RetryButton && !AutoResetAndQuitOnStop)
					RetryButton.interactable = true;
				else
					{
						yield return new WaitForSeconds(1f);
						StartCoroutine(Start());
					}
			}
	}

	public void Update() {
		if (DoDebug && Input.location.status == LocationServiceStatus.Running && Input.location.isEnabledByUser) {
			if (DebugText) {
				if (NewDebug) {
					DebugText.text = "";
				} else {
					DebugText.text =
						"Lon = " +
						Input.location.lastData.longitude +
						"\nLat = " +
						Input.location.lastData.latitude + "\nAlt = " +
						Input.location.lastData.altitude;
				}
			}
		}
		if (DoDebug && UploadText) {
			UploadText.text = UploadString + " " + UploadTime.ToString("f2");
		}
		// UploadTime is a countdown that only runs while the service is running and enabled, so
		// stopped time is not counted.
		if (UploadTime < 0 && Input.location.status == LocationServiceStatus.Running && Input.location.isEnabledByUser) {
			StartCoroutine(Upload());
			if (DoDebug) {
				UploadString = "Start Upload";
			}
			// Adding instead of assigning keeps the overshoot: -0.02 + 5 gives 4.98.
			UploadTime += GPSuser.TimeBetweenUploads;
			return;
		} else if (Input.location.status == LocationServiceStatus.Running && Input.location.isEnabledByUser) {
			UploadTime -= Time.deltaTime;
			return;
		}
		if (Input.location.isEnabledByUser == false) {
			// Read before Stop() changes the status. Auto restart happens only if the service was
			// not already stopped, so a disabled GPS does not restart on every frame.
			bool wasStopped = Input.location.status == LocationServiceStatus.Stopped;
			Input.location.Stop();
			if (DoDebug) {
				UploadString = "GPS Disabled";
				if (DebugText) {
					if (NewDebug) {
						DebugText.text = "GPS ei ole päällä";
					} else {
						DebugText.text = "GPS Disabled";
					}
				}
			}
			if (RetryButton && !AutoResetAndQuitOnStop)
				RetryButton.interactable = true;
			else if (!wasStopped)
				StartCoroutine(Start());
		} else if (Input.location.status == LocationServiceStatus.Stopped) {
			Input.location.Stop();
			if (DoDebug) {
				UploadString = "GPS Serivice Stopped";
				if (DebugText) {
					if (NewDebug) {
						DebugText.text = "GPS pysäytetty";
					} else {
						DebugText.text = "GPS Serivice Stopped";
					}
				}
			}
			if (RetryButton && !AutoResetAndQuitOnStop)
				RetryButton.interactable = true;
			else
				StartCoroutine(Start());
		}
	}

	/// <summary>
	/// Sends longitude and latitude in invariant culture, so the decimal separator is '.' on any
	/// device locale.
	/// </summary>
	public IEnumerator Upload() {
		if (DoDebug) {
			UploadString = "Uploading...";
		}
		Debug.Log("Uploading");
		WWWForm form = new WWWForm();
		form.AddField("ID", GPSuser.ID);
		form.AddField("Lon",Input.location.lastData.longitude.ToString(CultureInfo.InvariantCulture));
		form.AddField("Lat",Input.location.lastData.latitude.ToString(CultureInfo.InvariantCulture));
		form.AddField("MaxData",GPSuser.MaxData); //MAX DATA POINTS
		UnityWebRequest www = UnityWebRequest.Post(GPSuser.Server + "SaveData.php",form);
		yield return www.SendWebRequest();
		// Split always returns at least one element. An empty or error reply fails here without
		// throwing, and only a first line of "0" counts as success.
		if (www.downloadHandler.text.Split('\n')[0] == "0") {
			if (DoDebug) {
				UploadString = "Upload Succesful: " + www.downloadHandler.text;
			}
			Debug.Log("Upload Succesful: " + www.downloadHandler.text);
		} else {
			if (DoDebug) {
				UploadString = "Upload Failed: " + www.downloadHandler.text;
			}
			Debug.Log("Upload Failed: " + www.downloadHandler.text);
		}
	}

	public void Restart() {
		StartCoroutine(Start());
	}

	/// <summary>
	/// With AutoResetAndQuitOnStop or no RetryButton, this reloads scene 0 instead of offering a
	/// retry.
	/// </summary>
	public void Stop() {
		if (StopButton)
			StopButton.interactable = false;

		Input.location.Stop();
		if (DoDebug) {
			UploadString = "GPS Serivice Stopped";
			if (DebugText) {
				if (NewDebug) {
					DebugText.text = "GPS pysäytetty";
				} else {
					DebugText.text = "GPS Serivice Stopped";
				}
			}
		}
		if (RetryButton && !AutoResetAndQuitOnStop)
			RetryButton.interactable = true;
		else
			SceneManager.LoadScene(0);
	}
}
