/*
 * Base class for the screen tests. Its constructor runs before each derived constructor and gives
 * every test fresh user and role projections and no current user. A test then points Screen at a
 * render function and drives it by caption through Type and Click, reading the result through
 * Text. Parallel runs are turned off because Projection<T>.Instance and UserProjection.CurrentUser
 * are static, so all test classes share them.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ALBELOR.ContextComponents.UserManagement.Tests;

using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using ALBELOR.ContextComponents.UserManagement.BC.User.Command;
using ALBELOR.ES;
using ALBELOR.UI.React;

public abstract class ScreenTest
{
    protected Func<VNode?> Screen = () => null;
    protected static readonly string NL = Environment.NewLine;

    protected ScreenTest()
    {
        Projection<UserProjection>.Instance = new();
        Projection<RoleProjection>.Instance = new();
        UserProjection.CurrentUser = null;
    }

    protected static UserProjection Users => Projection<UserProjection>.Instance;
    protected string Text => this.Screen()?.ToString() ?? "";

    /// <summary>
    /// Screen is rendered again on every call, so a caption is looked up in the state left by the
    /// last click or typing. A missing caption fails the test and prints the whole screen.
    /// </summary>
    protected VNode Node(string caption) => this.Screen()?.Find(caption) ?? throw new Xunit.Sdk.XunitException($"No '{caption}' in:{NL}{this.Text}");

    protected void Type(string caption, string text) => this.Node(caption).Type(text);

    protected void Click(string caption) => this.Node(caption).Click();

    /// <summary>
    /// Every user registered here gets the password pw, which is also CanLogIn's default.
    /// </summary>
    protected static UserProjection.UserEntry Register(string name, bool admin = false)
    {
        var id = AggregateID<User>.Create();
        (admin ? new RegisterAdminUser(id, name, "pw", null) : new RegisterUser(id, name, "pw", null, null)).Execute();
        return Users[id]!;
    }

    /// <summary>
    /// Runs LoginUser directly and counts any thrown exception as a refused login.
    /// </summary>
    protected static bool CanLogIn(UserProjection.UserEntry user, string password = "pw")
        => Xunit.Record.Exception(() => new LoginUser(user.UserID, password, "m0", "h", null, false, false).Execute()) == null;
}
