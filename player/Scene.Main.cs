// The scene: the managers, the UI camera, the overlays, the login form, the main menu and help.
using System;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// Main and MainButtons are read by the Log and Mantra builders, which add their menu buttons
	/// to MainButtons and set fields on Main. Those builders need BuildMain to have run first.
	/// </summary>
	public static MainState Main;
	public static GameObject MainButtons;

	static void BuildMain ()
	{
		Camera camera = Add<Camera> (Root ("UI Root"));
		Add<UICamera> (camera.gameObject);

		PersistenceManager persistence = Add<PersistenceManager> (Root ("PersistenceManager"));
		persistence.adapter = Add<ApiAdapter> (Root ("ApiAdapter"));
		Add<APIManager> (Root ("APIManager"));
		Add<UtilitiesManager> (Root ("UtilitiesManager"));
		Add<LocationManager> (Root ("LocationManager"));
		Add<AudioManager> (Root ("AudioManager"));
		// Mantras.json is read whole from Resources under the program's base directory.
		// ReadAllText throws if the file is missing, which stops the build here.
		Add<DefinitionManager> (Root ("DefinitionManager")).MantraData = new TextAsset (System.IO.File.ReadAllText (System.IO.Path.Combine (AppContext.BaseDirectory, "Resources", "Mantras.json")));
		LogManager log = Add<LogManager> (Root ("LogManager"));
		log.Months = new System.Collections.Generic.List<GameObject> ();
		// Months holds twelve holders in calendar order, named with invariant month names, so
		// Months[0] is January and Months[11] is December.
		for (int month = 1; month <= 12; month++)
		{
			GameObject holder = Child (log.gameObject, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName (month));
			Add<NoteManager> (holder);
			Add<PartyList> (holder);
			log.Months.Add (holder);
		}
		ClientServerAPI clientServerAPI = Add<ClientServerAPI> (Root ("ClientServerAPI"));
		clientServerAPI.serverEventController = Add<ServerEventController> (Root ("ServerEventController"));

		AppStateManager states = Add<AppStateManager> (Root ("AppStateManager"));
		// Back and Exit are roots of their own, made into buttons targeting AppStateManager.
		// Putting them in Overlays lets Display.Sections list them whenever they are active.
		states.SeeAndDoBack = Button (Root ("Back", false), states.gameObject);
		persistence.ExitButton = Button (Root ("Exit", false), states.gameObject);
		Overlays.Add (states.SeeAndDoBack);
		Overlays.Add (persistence.ExitButton);

		PopUpManager popUps = Add<PopUpManager> (Root ("PopUpManager"));
		popUps.StatusOverlay = Child (popUps.gameObject, "StatusOverlay", false);
		popUps.StatusLabel = Label (popUps.StatusOverlay, "Status");
		popUps.ErrorOverlay = Child (popUps.gameObject, "ErrorOverlay", false);
		popUps.ErrorLabel = Label (popUps.ErrorOverlay, "Error");
		Button (popUps.ErrorOverlay, "OK", popUps.gameObject);
		popUps.ConfirmOverlay = Child (popUps.gameObject, "ConfirmOverlay", false);
		popUps.ConfirmLabel = Label (popUps.ConfirmOverlay, "Question");
		Button (popUps.ConfirmOverlay, "Yes", popUps.gameObject);
		Button (popUps.ConfirmOverlay, "No", popUps.gameObject);
		// The whole PopUpManager goes into Overlays rather than each overlay. Display shows its
		// active children under one section, since Walk skips inactive subtrees.
		Overlays.Add (popUps.gameObject);

		Main = State<MainState> ("MainState");
		states.MainMenu = Main.gameObject;
		MainButtons = Main.Buttons = Child (Main.gameObject, "Buttons");
		Button (MainButtons, "SeeAndDo", Main.gameObject);
		Button (MainButtons, "Info", Main.gameObject);
		Main.Badge = Child (MainButtons, "Badge");
		Main.Invitations = Label (Main.Badge, "Invitations");
		Main.Info = State<InfoState> ("InfoState", "Back", "WebLink", "ContentLabel").gameObject;

		LoginManager login = Add<LoginManager> (Root ("LoginManager"));
		login.clientServerAPI = clientServerAPI;
		login.LoginForm = Child (login.gameObject, "LoginForm", false);
		Data form = Add<Data> (login.LoginForm);
		UIInput email = TextInput (login.LoginForm, "Email", "EmailText");
		UIInput password = TextInput (login.LoginForm, "Password", "PasswordText");
		form.Input1 = email.gameObject;
		form.Input2 = password.gameObject;
		form.Username = email.label;
		form.Password = password.label;
		Button (login.LoginForm, "LogIn", login.gameObject);
		// The UIButtonMessage components of Register and ForgotPassword, which both target Main,
		// are kept in the form. LogIn targets the LoginManager instead.
		form.ReTargetButtonOne = Button (login.LoginForm, "Register", Main.gameObject).GetComponent<UIButtonMessage> ();
		form.ReTargetButtonTwo = Button (login.LoginForm, "ForgotPassword", Main.gameObject).GetComponent<UIButtonMessage> ();
		Fill (form);
		// The login root is added last, after its form has been filled.
		Overlays.Add (login.gameObject);
	}
}
