// The login scene and the guest name and avatar dialog (prefab "anonCreateDialog", LoginScreenBtnBehavior).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The dialog's avatar buttons, named as Globals.picURL keys them; anushka is the one female picture.</summary>
	static readonly string[] Avatars = { "virat", "salman", "naMo", "anushka", "sharukh", "obama" };

	static void RegisterLogin()
	{
		EngineHost.RegisterScene("login", delegate {
			Common();
			new GameObject("Login").AddComponent<Login>();
			GameObject screen = new GameObject("LoginScreen");
			LoginSceneBtnBehavior login = screen.AddComponent<LoginSceneBtnBehavior>();
			login.statusController = Status(screen.transform);
			login.statusController.gameObject.SetActive(false);
			login.annonContainer = Child(screen.transform, "GuestContainer").AddComponent<UIWidget>();
			login.fbLogin = Button(screen.transform, "FB_Button");
			login.annonLogin = Button(login.annonContainer.transform, "Guest_Button");
			login.anonCreateDialog = Prefab("anonCreateDialog", typeof(LoginScreenBtnBehavior));
		});
		Fills["anonCreateDialog"] = AnonCreateDialog;
	}

	/// <summary>Avatars (each with its selection highlight and gender), the name input (submit = SendName), the error
	/// line, save ("login") and close.</summary>
	static void AnonCreateDialog(GameObject go)
	{
		LoginScreenBtnBehavior dialog = go.GetComponent<LoginScreenBtnBehavior>();
		foreach (string avatar in Avatars) {
			UIButton b = Button(go.transform, avatar);
			b.gameObject.AddComponent<GuestLoginSelectionController>().gender = avatar == "anushka" ? Gender.FEMALE : Gender.MALE;
			EngineHost.SetField(dialog, avatar, b);
		}
		GameObject name = Child(go.transform, "name");
		dialog.name = name.AddComponent<UILabel>();
		UIInput input = name.AddComponent<UIInput>();
		input.label = dialog.name;
		input.onSubmit.Add(new EventDelegate(dialog, "SendName"));
		dialog.error = Child(go.transform, "error").AddComponent<UILabel>();
		dialog.error.gameObject.SetActive(false);
		dialog.login = Button(go.transform, "login");
		dialog.close = Button(go.transform, "close");
	}
}
