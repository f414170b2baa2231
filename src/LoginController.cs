/*
 * Login posts the typed username and password through the PostLogin coroutine, with the loading
 * overlay up and input switched off until the server answers. The reply is read in two passes: the
 * whole JSON first, then its auth entry as string pairs. A connection failure, a missing auth or a
 * non-empty auth error each end in a notice. Otherwise the session goes into MainController and
 * the lobby scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// Login screen: posts the username and password to the server, keeps the session it returns in
/// MainController and opens the lobby.
/// </summary>
public class LoginController : MonoBehaviour
{
    public GameObject EventSystem;
    public InputField InputUsername;
    public InputField InputPassword;

    private void Start()
    {
        if(LoadingController.Instance())
        {
            LoadingController.Instance().HideLoading();
        }
    }

    public void Login()
    {
        StartCoroutine(PostLogin(InputUsername.text, InputPassword.text));
    }

    IEnumerator PostLogin(string username, string password)
    {
        LoadingController.Instance().ShowLoading();
        EventSystem.SetActive(false);
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("password", password);
        WWW login = new WWW(MainController.GetServerAdd() + "/remote/login.php", form);
        yield return login;
        EventSystem.SetActive(true);
        LoadingController.Instance().HideLoading();
        if(!string.IsNullOrEmpty(login.error))
        {
            Debug.Log(login.error);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            yield break;
        }
        Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(login.text);
        if(!data.ContainsKey("auth"))
        {
            ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            yield break;
        }
        // Deserialising to object leaves auth as a JSON object. Its ToString yields its JSON text,
        // which is parsed again so that each field reads as a string.
        Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(data["auth"].ToString());
        if(!string.IsNullOrEmpty(auth["error"]))
        {
            ErrorNoticeController.Instance.DisplayError(auth["error"]);
            yield break;
        }
        MainController main = MainController.Instance();
        main.ssid = auth["ssid"];
        main.playerid = auth["playerid"];
        main.username = auth["username"];
        main.ucurrency = auth["ucurrency"];
        // Invariant culture makes "1234.50" read as 1234.5, whatever the device's locale.
        main.balance = double.Parse(auth["playernewbalance"], CultureInfo.InvariantCulture);
        main.balance2 = double.Parse(auth["playernewcredit"], CultureInfo.InvariantCulture);
        LoadingController.Instance().ShowLoading();
        // With Project set to "Casino", this loads "GameContent_Casino". The overlay shown just
        // above stays up until that scene hides it.
        Application.LoadLevelAsync("GameContent_" + MainController.Project);
    }
}
