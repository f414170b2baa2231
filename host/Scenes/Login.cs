// The login scene (Unity's "Login_" + Project): the persistent session, loading overlay and notice, and the login form.
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    public static class LoginScene
    {
        [Scene("Login_" + MainController.Project)]
        public static void Build()
        {
            GameObject events = Kit.CameraAndEvents();
            // Reopening this scene while a session already exists skips this block, so the
            // session, loading overlay and notice are never built twice.
            if (!MainController.Instance())
            {
                // The sound database lives with the session, so the games loaded later find it (WuKong's "button").
                AudioDatabase sounds = Kit.Add<MainController>("MainController").gameObject.AddComponent<AudioDatabase>();
                // The database holds a single entry, a clip whose name matches its key.
                sounds.Audios = new[] { new AudioDatabase.AudioProperties { Name = "button", Audio = new AudioClip { name = "button" } } };
                LoadingController loading = Kit.Add<LoadingController>("LoadingController");
                loading.LoadingScreen = Kit.Label("Loading", loading.transform, "Loading...").gameObject;
                // The overlay and the notice both start hidden.
                loading.LoadingScreen.SetActive(false);
                ErrorNoticeController notice = Kit.Add<ErrorNoticeController>("ErrorNoticeController");
                notice.Notice = Kit.Obj("Notice", notice.transform);
                notice.Message = Kit.Label("NoticeMessage", notice.Notice.transform);
                // The close button is a child of the notice, so it shows and hides along with it.
                Kit.Button("CloseNotice", notice.Notice.transform, notice.Close);
                notice.Notice.SetActive(false);
            }
            // The login form is rebuilt on every visit and takes this scene's own event system,
            // unlike the session objects above.
            LoginController login = Kit.Add<LoginController>("Login");
            login.EventSystem = events;
            login.InputUsername = Kit.Add<InputField>("Username", login.transform);
            login.InputPassword = Kit.Add<InputField>("Password", login.transform);
            Kit.Button("LoginButton", login.transform, login.Login);
        }
    }
}
