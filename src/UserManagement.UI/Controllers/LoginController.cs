/*
 * Shows a login modal until a user is set on UserProjection.CurrentUser, and turns the typed
 * credentials into login, first-user registration or logout commands. The constructor may restore
 * a user kept logged in for this machine, or a debug admin. While no user is set, Render shows
 * either the registration form (fewer than two projection entries) or the login form. Credentials
 * holds the form state; each command's failure callback writes error text into it, and its success
 * callback sets the current user and replaces Credentials with a fresh instance to clear the form.
 */
namespace ALBELOR.ContextComponents.UserManagement.UI.Controllers;

using System.Diagnostics.CodeAnalysis;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using ALBELOR.ContextComponents.UserManagement.BC.User.Command;
using ALBELOR.MQ;
using ALBELOR.MUI;
using ALBELOR.MUI.Controller;
using ALBELOR.MUI.Form;
using ALBELOR.ES;
using DOM = ALBELOR.MUI.DOM;
using ALBELOR.UI.Manager;
using ALBELOR.UI.React;

public class LoginController<TSession> : IController where TSession : class
{
    private readonly Session<TSession> Session;
    private ISessionInfo SessionInfo => this.Session;
    private readonly Action OnLogout;
    private readonly Func<String, Boolean>? AltPasswordCheck;
    private VNode? PasswordReference;

    /// <summary>
    /// Used as the key filter on password fields: it returns true only for key code 13, so the key
    /// handler runs only for that key.
    /// </summary>
    private static JSFunc FilterEnterKey = new JSFunc("function(keyCode, down){\nif (keyCode == 13)\n    return true;\nreturn false;\n}");

    private Credentials CurrentCredentials = new Credentials();

    /// <summary>
    /// Backing state for the form fields; replaced wholesale after a successful login, registration
    /// or logout.
    /// </summary>
    private class Credentials
    {
        public String Username { get; set; }
        public String? UsernameErrorText { get; set; } = null;

        public PasswordEditField Password { get; }
        public String? PasswordErrorText { get; set; } = null;

        public PasswordEditField ConfirmPassword { get; }

        public bool StayLoggedIn { get; set; } = false;

        public Credentials()
        {
            // The password field's error state is read from PasswordErrorText each time, so
            // setting that text (mismatch or failed login) marks the field as erroneous.
            this.Password = new PasswordEditField(() => null, (_) => this.PasswordErrorText == null ? ErroneousState.False : new ErroneousState(true, this.PasswordErrorText));
            this.ConfirmPassword = new PasswordEditField(() => null, null);
        }
    }

    public LoginController(Session<TSession> session, Action onLogout, Boolean useDebugAdmin = false, Func<String, Boolean>? altPasswordCheck = null)
    {
        this.Session = session;
        this.OnLogout = onLogout;
        // A machine remembered as "stay logged in" skips the login form because Render returns
        // nothing once CurrentUser is set.
        if (TryGetKeepLoggedInUser(this.SessionInfo.ClientEnvironment.MachineId, out var userEntry))
            UserProjection.CurrentUser = userEntry;
        // Runs after the remembered-user lookup, so the debug admin replaces any restored user.
        if (useDebugAdmin)
            UserProjection.CurrentUser = new UserProjection.DebugAdminEntry();

        this.AltPasswordCheck = altPasswordCheck;
    }

    /// <summary>
    /// Looks up the user ID stored for the machine, then that user's entry; returns false for a
    /// blank machine ID, no stored ID (default), no entry, or a disabled user.
    /// </summary>
    public static bool TryGetKeepLoggedInUser(String machineID, [NotNullWhen(true)] out UserProjection.UserEntry? userEntry)
    {
        userEntry = null;
        if (String.IsNullOrWhiteSpace(machineID))
            return false;

        UserProjection.UserEntry? keepLoggedInUser = null;
        var keepLoggedIn = Projection<UserProjection>.Instance[machineID];
        if (keepLoggedIn != default(AggregateID<User>))
            keepLoggedInUser = Projection<UserProjection>.Instance[keepLoggedIn];

        if (keepLoggedInUser != null && !keepLoggedInUser.IsDisabled)
            userEntry = keepLoggedInUser;

        return userEntry != null;
    }

    ControllerView IController.Render()
        => new ControllerView(this.Render());

    public VNode Render()
    {
        return this.Render(null);
    }

    public VNode Render(VNode[]? extraButtons)
    {
        // A logged-in user means the controller renders nothing.
        if (UserProjection.CurrentUser != null)
            return null;

        return this.RenderLogin(extraButtons);
    }

    /// <summary>
    /// Routes a key press through the session so the returned CommandAction, if any, gets executed.
    /// </summary>
    private Action<KeyInfo> BuildOnKeyCommandActionHandler(Func<KeyInfo, CommandAction?> onKey) => (key) => this.Session.ExecHandlerFunc(onKey, key.Key);

    internal static VNode Wrapper(params VNode[] children)
        => ALBELOR.UI.React.DOM.Div(Styles.InputGroup & Styles.FormGroup, children);
    private VNode UserBlock(Action<KeyInfo> onKey)
        => ALBELOR.UI.React.DOM.Fragment(
            Wrapper(DOM.InputField(T.Username, this.CurrentCredentials.Username, s => this.CurrentCredentials.Username = s, errorText: this.CurrentCredentials.UsernameErrorText)),
            Wrapper(this.PasswordReference = this.CurrentCredentials.Password.Render(T.Password).WithKeyStuff(FilterEnterKey, onKey))
        );
    
    internal static VNode Modal(String head, Func<VNode?> body, VNode[] buttons)
        => DOM.Modal(true, head, body, buttons);

    private VNode RenderLogin(VNode[]? extraButtons)
    {
        // With a projection count of 0 or 1 the registration form is shown instead of the login
        // form, and its submit creates an admin user.
        if (Projection<UserProjection>.Instance.Count < 2)
        {
            return Modal(T.NoUserFoundCreateNew, () => ALBELOR.UI.React.DOM.Fragment(
                this.UserBlock(null),
                Wrapper(this.CurrentCredentials.ConfirmPassword.Render(T.RepeatPassword).WithKeyStuff(FilterEnterKey, this.BuildOnKeyCommandActionHandler(_ => this.Create(this.CurrentCredentials))))
            ), [DOM.Button(T.Submit, DOM.ButtonType.Primary, () => this.Create(this.CurrentCredentials), true, DOM.Size.Small)]);
        }

        return Modal(
            T.LoginNoun, 
            () => ALBELOR.UI.React.DOM.Fragment(
                this.UserBlock(this.BuildOnKeyCommandActionHandler(_ => this.Login(this.CurrentCredentials))),
                DOM.CheckBox(T.StayLoggedIn, () => this.CurrentCredentials.StayLoggedIn, b => this.CurrentCredentials.StayLoggedIn = b)
            ), 
            [.. (extraButtons ?? []), DOM.Button(T.LoginVerb, DOM.ButtonType.Primary, () => this.Login(this.CurrentCredentials), true, DOM.Size.Small)]
        );
    }

    public VNode RenderLogout()
    {
        return DOM.Button(T.Logout, DOM.ButtonType.Primary, this.Logout, true, DOM.Size.Small);
    }

    private CommandAction? Create(Credentials credentials)
    {
        // On mismatch both fields are cleared and no command is returned, so nothing is sent.
        if (credentials.Password.Value != credentials.ConfirmPassword.Value)
        {
            credentials.Password.Value = null;
            credentials.ConfirmPassword.Value = null;
            credentials.PasswordErrorText = T.PasswordCreationMismatch;
            return null;
        }

        var userID = AggregateID<User>.Create();
        // A failing registration shows the exception message under the username field.
        return new CommandAction(new RegisterAdminUser(userID, credentials.Username, credentials.Password.Value, null),
            ex => credentials.UsernameErrorText = ex.Message,
            () =>
            {
                // Reads the entry back by the freshly created ID so CurrentUser is set to the new
                // user.
                UserProjection.CurrentUser = Projection<UserProjection>.Instance[userID];
                this.CurrentCredentials = new Credentials();
            }
        );
    }

    private CommandAction? Login(Credentials credentials)
    {
        // An unknown login name leaves matchingUser null and sends the default user ID; the
        // command's outcome decides success.
        var matchingUser = Projection<UserProjection>.Instance.GetUsersByLoginName(credentials.Username).FirstOrDefault();

        var ip = this.SessionInfo.StartupInfo?.Request?.RealIP ?? this.SessionInfo.StartupInfo?.Request?.RemoteIP;
        if (ip != null)
        {
            var portIndex = ip.IndexOf(':');
            if (portIndex > 0)
                ip = ip[..portIndex];
        }
        var password = credentials.Password.Value;
        // Without an alternative check this is false.
        var altPasswordOK = this.AltPasswordCheck?.Invoke(password) ?? false;

        return new CommandAction(new LoginUser(matchingUser?.UserID ?? default, password, this.SessionInfo.ClientEnvironment.MachineId, this.SessionInfo.Hash, ip, credentials.StayLoggedIn, altPasswordOK),
            _ =>
            {
                // On failure only the password is cleared; the username stays for the next
                // attempt.
                this.CurrentCredentials.Password.Value = null;
                this.CurrentCredentials.PasswordErrorText = T.LoginFailed;
                UIContext.SetFocusTo(this.PasswordReference);
            },
            () =>
            {
                UserProjection.CurrentUser = matchingUser;
                this.CurrentCredentials = new Credentials();
            }
        );
    }

    public CommandAction? Logout()
    {
        // The debug admin cannot log out; no command is produced.
        if (UserProjection.CurrentUser is UserProjection.DebugAdminEntry)
            return null;

        return new CommandAction(
            new LogoutUser(UserProjection.CurrentUser?.UserID ?? default, this.SessionInfo.ClientEnvironment.MachineId, this.SessionInfo.Hash),
            onDone: () =>
            {
                // The callback runs before CurrentUser is cleared, so it still sees the outgoing
                // user.
                this.OnLogout?.Invoke();
                UserProjection.CurrentUser = null;
                this.CurrentCredentials = new Credentials();
            }
        );
    }
}
