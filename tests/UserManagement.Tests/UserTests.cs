/*
 * Drives the user list through UserController, with an extra Mail column, while the admin ann is
 * current and one more role, Editors, is open with no permissions. Each row shows the name, the
 * enabled tick, one tick per role and the mail, joined by " | ". CanLogIn checks the stored
 * password after each edit.
 */
namespace ALBELOR.ContextComponents.UserManagement.Tests;

using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.BC.Role.Command;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using ALBELOR.ContextComponents.UserManagement.UI;
using ALBELOR.ContextComponents.UserManagement.UI.Controllers;
using ALBELOR.ES;
using ALBELOR.MUI.Components;
using Xunit;

public class UserTests : ScreenTest
{
    /// <summary>
    /// Kept so that tests can compare a user's RoleIDs against it.
    /// </summary>
    private readonly AggregateID<Role> EditorsID = AggregateID<Role>.Create();

    public UserTests()
    {
        // Set before the controller is built. AdminRoleShowsOnlyToAnAdmin later replaces it to see
        // what a non-admin gets.
        UserProjection.CurrentUser = Register("ann", admin: true);
        new OpenRole(this.EditorsID, "Editors", []).Execute();
        var controller = new UserController(new TableComponent<UserProjection.UserEntry>.TextColumn("Mail", u => u.Info?.Email));
        this.Screen = () => controller.Render().Content;
    }

    /// <summary>
    /// Total 2 counts system and ann. Ann has no info, so the Mail cell is empty and her row ends
    /// in a bare separator.
    /// </summary>
    [Fact]
    public void ListShowsEveryUserWithTheColumns()
        => Assert.Contains($"Total: 2{NL}{T.Name} | {T.Enabled} | Admin | Editors | Mail{NL}system | [x] | [ ] | [ ] | {NL}ann | [x] | [x] | [ ] | ", this.Text);

    /// <summary>
    /// After Apply, bob is expected to be open again for editing. The Name field is missing there,
    /// just as it is on any existing user's form.
    /// </summary>
    [Fact]
    public void NewUserIsRegisteredWithInfoAndRolesAndSelected()
    {
        this.Click("New");
        this.Type(T.Name, "bob");
        this.Type(T.Password, "secret");
        this.Type(T.Email, "bob@example.org");
        this.Click("Editors");
        this.Click("Apply");
        var bob = Users.GetUsersByLoginName("bob").Single();
        Assert.Equal([this.EditorsID], bob.RoleIDs);
        Assert.True(CanLogIn(bob, "secret"));
        Assert.Contains($"bob | [x] | [ ] | [x] | bob@example.org", this.Text);
        Assert.Null(this.Screen()!.Find(T.Name));
    }

    /// <summary>
    /// The missing-name message shows before typing and the taken message after typing ANN, so
    /// names are expected to clash regardless of case. Apply then adds no user.
    /// </summary>
    [Fact]
    public void NewUserNeedsAFreeName()
    {
        this.Click("New");
        Assert.Contains(T.MissingUsername, this.Text);
        this.Type(T.Name, "ANN");
        Assert.Contains(T.UsernameTaken, this.Text);
        this.Click("Apply");
        Assert.Equal(2, Users.Count);
    }

    /// <summary>
    /// Changing only the password must leave Info null and RoleIDs unchanged. The phone change
    /// shows its old, empty value under the field, and the second Apply must keep the new password.
    /// </summary>
    [Fact]
    public void EditAppliesOnlyWhatChanged()
    {
        var bob = Register("bob");
        var roleIDs = bob.RoleIDs;
        this.Click("bob");
        Assert.Null(this.Screen()!.Find(T.Name));
        this.Type(T.Password, "new");
        this.Click("Apply");
        Assert.True(CanLogIn(bob, "new"));
        Assert.Equal((null, roleIDs), (bob.Info, bob.RoleIDs));
        this.Type(T.PhoneNumber, "555");
        Assert.Contains($"{T.PhoneNumber}: [555]{NL}  (was: )", this.Text);
        this.Click("Editors");
        this.Click("Apply");
        Assert.Equal("555", bob.Info!.PhoneNumber);
        Assert.Equal([this.EditorsID], bob.RoleIDs);
        Assert.True(CanLogIn(bob, "new"));
    }

    /// <summary>
    /// The Admin checkbox is expected on the new-user form while ann is current. It must be gone
    /// once the non-admin bob is current and New is clicked again.
    /// </summary>
    [Fact]
    public void AdminRoleShowsOnlyToAnAdmin()
    {
        this.Click("New");
        Assert.NotNull(this.Node("Admin"));
        UserProjection.CurrentUser = Register("bob");
        this.Click("New");
        Assert.Null(this.Screen()!.Find("Admin"));
    }

    /// <summary>
    /// Disabling clears the enabled tick, marks the row and blocks login; enabling again restores
    /// all three.
    /// </summary>
    [Fact]
    public void DisableAndEnable()
    {
        var bob = Register("bob");
        this.Click("bob");
        this.Click("Disable");
        Assert.Contains("bob | [ ] | [ ] | [ ] |  (disabled)", this.Text);
        Assert.False(CanLogIn(bob));
        this.Click("Enable");
        Assert.Contains($"bob | [x] | [ ] | [ ] | {NL}", this.Text);
        Assert.True(CanLogIn(bob));
    }

    /// <summary>
    /// A removed user keeps the ticks but is marked and can't log in. Restore appears only when the
    /// controller supplies a restore command, and it brings back both the plain row and login.
    /// </summary>
    [Fact]
    public void RemoveWithAReasonAndRestore()
    {
        var bob = Register("bob");
        this.Click("bob");
        this.Type("Reason", "left");
        this.Click("Remove");
        Assert.Contains("bob | [x] | [ ] | [ ] |  (removed)", this.Text);
        Assert.False(CanLogIn(bob));
        this.Click("Restore");
        Assert.Contains($"bob | [x] | [ ] | [ ] | {NL}", this.Text);
        Assert.True(CanLogIn(bob));
    }
}
