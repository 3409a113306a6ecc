/*
 * Drives the login controller through its text screen and checks who ends up as
 * UserProjection.CurrentUser. Start builds a fresh controller for a machine name and renders the
 * login form; the logout tests switch Screen to RenderLogout instead. Users that a test needs are
 * made with Register before Start.
 */
namespace ALBELOR.ContextComponents.UserManagement.Tests;

using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using ALBELOR.ContextComponents.UserManagement.BC.User.Command;
using ALBELOR.ContextComponents.UserManagement.UI;
using ALBELOR.ContextComponents.UserManagement.UI.Controllers;
using ALBELOR.UI.Manager;
using Xunit;
using static ALBELOR.ContextComponents.UserManagement.BC.User.UserProjection;

public class LoginTests : ScreenTest
{
    /// <summary>
    /// Holds the machine names handed to the logout callback, one per call, so it stays empty when
    /// a logout does nothing.
    /// </summary>
    private readonly List<string> LoggedOut = [];
    private LoginController<object> Login = null!;

    /// <summary>
    /// CurrentUser is cleared first, so any user seen right after Start was set by the new
    /// controller itself, for example by staying logged in on that machine or through the debug
    /// admin.
    /// </summary>
    private void Start(string machine = "m1", bool debugAdmin = false, Func<string, bool>? altPasswordCheck = null)
    {
        CurrentUser = null;
        this.Login = new(new Session<object>(machine), () => this.LoggedOut.Add(machine), debugAdmin, altPasswordCheck);
        this.Screen = this.Login.Render;
    }

    /// <summary>
    /// Types the user name and password, then clicks each caption in order. With no captions
    /// nothing is submitted, which leaves the caller free to submit with a key press.
    /// </summary>
    private void Enter(string name, string password, params string[] clicks)
    {
        this.Type(T.Username, name);
        this.Type(T.Password, password);
        foreach (var caption in clicks)
            this.Click(caption);
    }

    /// <summary>
    /// With fresh projections the screen offers to create a user. That first user is expected to be
    /// logged in with the admin role, and the login screen then renders nothing.
    /// </summary>
    [Fact]
    public void FirstRunRegistersTheAdmin()
    {
        this.Start();
        Assert.Contains(T.NoUserFoundCreateNew, this.Text);
        this.Type(T.RepeatPassword, "pw");
        this.Enter("ann", "pw", T.Submit);
        Assert.Null(this.Login.Render());
        Assert.Equal("ann", CurrentUser!.Name);
        Assert.Contains(Role.AdminRoleID, CurrentUser.RoleIDs!);
    }

    /// <summary>
    /// Both fields are expected empty again, with the mismatch error under the password field.
    /// Start runs a second time so the blank-name attempt gets its own controller. A count of 1
    /// means only the system user that a fresh projection holds (the user list in UserTests shows
    /// it), so no user was added.
    /// </summary>
    [Fact]
    public void FirstRunRefusesMismatchedPasswordsAndAnEmptyName()
    {
        this.Start();
        this.Type(T.RepeatPassword, "px");
        this.Enter("ann", "pw", T.Submit);
        Assert.Contains($"{T.Password}: []{NL}    ! {T.PasswordCreationMismatch}{NL}  {T.RepeatPassword}: []", this.Text);
        this.Start();
        this.Type(T.RepeatPassword, "pw");
        this.Enter(" ", "pw", T.Submit);
        Assert.Contains($"{T.Username}: [ ]{NL}    ! A user name is required.", this.Text);
        Assert.Equal(1, Users.Count);
        Assert.Null(CurrentUser);
    }

    /// <summary>
    /// ANN logs in ann, so names are expected to match regardless of case. The second run submits
    /// with key code 13 (Enter) in the password field; Press only fires when the field's key filter
    /// accepts that code.
    /// </summary>
    [Fact]
    public void LogInWithTheButtonOrEnter()
    {
        var ann = Register("ann");
        this.Start();
        Assert.Contains(T.LoginNoun, this.Text);
        this.Enter("ANN", "pw", T.LoginVerb);
        Assert.Same(ann, CurrentUser);
        this.Start();
        this.Enter("ann", "pw");
        this.Node(T.Password).Press(13);
        Assert.Same(ann, CurrentUser);
    }

    /// <summary>
    /// Each pair covers one refusal: an unknown name, a wrong password, a disabled user, a removed
    /// user and the system user. Each must leave no current user, show the failure under an emptied
    /// password field and move focus to that field.
    /// </summary>
    [Fact]
    public void UnknownWrongDisabledRemovedAndSystemUsersCantLogIn()
    {
        new DisableUser(Register("ann").UserID).Execute();
        new RemoveUser(Register("bob").UserID, "left").Execute();
        Register("carl");
        foreach (var (name, password) in new[] { ("eve", "pw"), ("carl", "px"), ("ann", "pw"), ("bob", "pw"), ("system", "") })
        {
            this.Start();
            this.Enter(name, password, T.LoginVerb);
            Assert.Null(CurrentUser);
            Assert.Contains($"{T.Password}: []{NL}    ! {T.LoginFailed}", this.Text);
            Assert.Equal(T.Password, UIContext.Focus?.Caption);
        }
    }

    /// <summary>
    /// The alternative check accepts any password it returns true for, here master. The system user
    /// must stay locked out even then.
    /// </summary>
    [Fact]
    public void AltPasswordLogsInAUserButNotTheSystemUser()
    {
        var ann = Register("ann");
        this.Start(altPasswordCheck: p => p == "master");
        this.Enter("ann", "master", T.LoginVerb);
        Assert.Same(ann, CurrentUser);
        this.Start(altPasswordCheck: p => p == "master");
        this.Enter("system", "master", T.LoginVerb);
        Assert.Null(CurrentUser);
    }

    /// <summary>
    /// Staying logged in is expected to work per machine name. A new controller on m1 restores ann
    /// and one on m2 does not, and disabling ann ends it on m1 as well.
    /// </summary>
    [Fact]
    public void StayLoggedInKeepsTheUserOnThatMachineUntilDisabled()
    {
        var ann = Register("ann");
        this.Start("m1");
        this.Enter("ann", "pw", T.StayLoggedIn, T.LoginVerb);
        this.Start("m1");
        Assert.Same(ann, CurrentUser);
        this.Start("m2");
        Assert.Null(CurrentUser);
        new DisableUser(ann.UserID).Execute();
        this.Start("m1");
        Assert.Null(CurrentUser);
    }

    /// <summary>
    /// Logging out must call the callback once with m1 and also drop staying logged in, so a later
    /// start on m1 finds no user.
    /// </summary>
    [Fact]
    public void LogOutEndsTheSessionAndStayingLoggedIn()
    {
        Register("ann");
        this.Start("m1");
        this.Enter("ann", "pw", T.StayLoggedIn, T.LoginVerb);
        this.Screen = this.Login.RenderLogout;
        this.Click(T.Logout);
        Assert.Equal(["m1"], this.LoggedOut);
        Assert.Null(CurrentUser);
        this.Start("m1");
        Assert.Null(CurrentUser);
    }

    /// <summary>
    /// With debugAdmin set, a DebugAdminEntry holding the admin role is expected to be current at
    /// once. Its logout neither calls the callback nor replaces it.
    /// </summary>
    [Fact]
    public void DebugAdminIsCurrentAndItsLogOutDoesNothing()
    {
        this.Start(debugAdmin: true);
        Assert.Contains(Role.AdminRoleID, CurrentUser!.RoleIDs!);
        this.Screen = this.Login.RenderLogout;
        this.Click(T.Logout);
        Assert.Empty(this.LoggedOut);
        Assert.IsType<DebugAdminEntry>(CurrentUser);
    }
}
