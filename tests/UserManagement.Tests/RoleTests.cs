/*
 * Drives the role list through RoleController with a permission set of exactly Read and Write. It
 * checks both the role projection and the role columns of the user list. A fresh role projection
 * shows a single enabled role, Admin.
 */
namespace ALBELOR.ContextComponents.UserManagement.Tests;

using ALBELOR.ContextComponents.UserManagement.BC;
using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.UI;
using ALBELOR.ContextComponents.UserManagement.UI.Controllers;
using ALBELOR.ES;
using Xunit;

public class RoleTests : ScreenTest
{
    /// <summary>
    /// Clicking the name of one of these two permissions toggles it on the role form.
    /// </summary>
    public class Permission(string name) : BasePermission(name)
    {
        public static readonly Permission Read = new("Read"), Write = new("Write");
    }

    public RoleTests()
    {
        var controller = new RoleController<Permission>();
        this.Screen = () => controller.Render().Content;
    }

    private static RoleProjection Roles => Projection<RoleProjection>.Instance;

    /// <summary>
    /// Opens the New form, types the name and ticks Read before applying. The form stays open after
    /// Apply only when the apply was refused.
    /// </summary>
    private void Open(string name)
    {
        this.Click("New");
        this.Type(T.Name, name);
        this.Click("Read");
        this.Click("Apply");
    }

    /// <summary>
    /// The second line of a fresh user list is its column header, which ends with one column per
    /// enabled role.
    /// </summary>
    private static string UserColumns() => new UserController().Render().Content!.ToString().Split(NL)[1];

    [Fact]
    public void ListShowsTheAdminRole() => Assert.Contains($"Total: 1{NL}{T.Title} | {T.Enabled}{NL}Admin | [x]", this.Text);

    /// <summary>
    /// A blank name must not create a role. The form stays open, so typing a name and applying
    /// again creates Editors with only Read.
    /// </summary>
    [Fact]
    public void NewRoleNeedsANameAndOpensWithTheTickedPermissions()
    {
        this.Open(" ");
        Assert.Single(Roles);
        this.Type(T.Name, "Editors");
        this.Click("Apply");
        var editors = Roles.Single(r => r.Name == "Editors");
        Assert.True(editors.HasPermission(Permission.Read));
        Assert.False(editors.HasPermission(Permission.Write));
        Assert.Contains("Editors | [x]", this.Text);
    }

    /// <summary>
    /// Clicking Read and Write toggles each one, which turns Read off and Write on.
    /// </summary>
    [Fact]
    public void EditChangesNameAndPermissions()
    {
        this.Open("Editors");
        this.Click("Editors");
        this.Type(T.Name, "Writers");
        this.Click("Read");
        this.Click("Write");
        this.Click("Apply");
        var writers = Roles.Single(r => r.Name == "Writers");
        Assert.Equal((false, true), (writers.HasPermission(Permission.Read), writers.HasPermission(Permission.Write)));
    }

    /// <summary>
    /// The disabled role keeps its row, shown unticked and marked, but its column leaves the user
    /// list until the role is enabled again.
    /// </summary>
    [Fact]
    public void DisabledRoleStaysListedAndLeavesTheUserColumns()
    {
        this.Open("Editors");
        this.Click("Editors");
        this.Click("Disable");
        Assert.Contains("Editors | [ ] (disabled)", this.Text);
        Assert.Equal($"{T.Name} | {T.Enabled} | Admin", UserColumns());
        this.Click("Enable");
        Assert.Equal($"{T.Name} | {T.Enabled} | Admin | Editors", UserColumns());
    }

    /// <summary>
    /// Removing with a reason hides the role both from its own list and from the role choices on
    /// the new-user form.
    /// </summary>
    [Fact]
    public void ClosedRoleLeavesTheListAndTheUsersChoices()
    {
        this.Open("Editors");
        this.Click("Editors");
        this.Type("Reason", "obsolete");
        this.Click("Remove");
        Assert.DoesNotContain("Editors", this.Text);
        var users = new UserController();
        this.Screen = () => users.Render().Content;
        this.Click("New");
        Assert.DoesNotContain("Editors", this.Text);
    }
}
