using UnityEngine;
using System;

/// <summary>
/// The session that outlives every scene: who is logged in, their balances, the chosen game and
/// language. It lives on a persistent object of the login scene; the first instance is kept and a
/// later copy (the login scene opened again) removes itself.
/// </summary>
public class MainController : MonoBehaviour {

	/// <summary>
	/// Arrays indexed by language (LocaleChanger) follow this order: English first.
	/// </summary>
	public enum Language {
		English,
		Chinese
	}

	/// <summary>
	/// Suffix of the project's own scenes: "Login_" + Project and "GameContent_" + Project.
	/// </summary>
	public const string Project = "Casino";

	private const string ServerSetting = "GAME_SERVER";
	private const string DefaultServer = "http://127.0.0.1:8080";

	private static MainController instance;
	// The last request id handed out; a reply carrying another id is not for the current request.
	private static string lastRequestID = string.Empty;

	public string ssid;
	public string playerid;
	public string username;
	public string ucurrency;
	public string gameid;
	public double balance;
	public double balance2;
	public int previous_game;
	public int lockfreespinmode;
	public Language CurrentLanguage = Language.English;

	public static MainController Instance() {
		return instance;
	}

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Base address of the game server, without a trailing slash ("/remote/..." is appended by the
	/// callers). Read from the GAME_SERVER setting each time so a changed setting takes effect.
	/// </summary>
	public static string GetServerAdd() {
		string address = Environment.GetEnvironmentVariable(ServerSetting);
		if (string.IsNullOrEmpty(address)) {
			address = DefaultServer;
		}
		return address.TrimEnd('/');
	}

	/// <summary>
	/// A new id for the request about to be sent; it replaces the one remembered before.
	/// </summary>
	public static string GenerateRequestID() {
		lastRequestID = Guid.NewGuid().ToString("N");
		return lastRequestID;
	}

	/// <summary>
	/// True when the id equals the last one generated.
	/// </summary>
	public static bool IsSameRequestID(string id) {
		return !string.IsNullOrEmpty(id) && id == lastRequestID;
	}
}
