/*
 * User commands act on the shared UserProjection instance, and Entry throws for an unknown ID.
 * Registering checks that no open user has the name, builds the entry with the roles from RoleIDs,
 * sets the password and adds the entry. Logging in remembers the user per machine ID when asked,
 * and logging out forgets that entry.
 */
namespace ALBELOR.ContextComponents.UserManagement.BC.User.Command;

using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ES;
using static ALBELOR.ContextComponents.UserManagement.BC.User.UserProjection;

public abstract class UserCommand(AggregateID<User> userID) : AggregateCommand<User>(userID)
{
    protected static UserProjection Users => Projection<UserProjection>.Instance;
    protected UserEntry Entry => Users[this.ID] ?? throw new InvalidOperationException("There is no such user.");
}

public class RegisterUser(AggregateID<User> userID, string? userName, string? password, UserInfo? userInfo, object? customUserInfo) : UserCommand(userID)
{
    /// <summary>
    /// Subclasses override this to choose the roles a new user gets; RegisterAdminUser supplies the
    /// Admin role.
    /// </summary>
    protected virtual AggregateID<Role>[] RoleIDs => [];

    public override void Execute()
    {
        Users.CheckName(userName);
        var user = new UserEntry(this.ID, userName, userInfo, this.RoleIDs, customUserInfo);
        // A null password leaves the hash null, so IsPassword is false for this user from then on.
        user.SetPassword(password);
        Users.Add(user);
    }
}

public class RegisterAdminUser(AggregateID<User> userID, string? userName, string? password, UserInfo? userInfo)
    : RegisterUser(userID, userName, password, userInfo, null)
{
    protected override AggregateID<Role>[] RoleIDs => [Role.AdminRoleID];
}

public class ChangeUserPassword(AggregateID<User> userID, string? password) : UserCommand(userID)
{
    public override void Execute() => this.Entry.SetPassword(password);
}

public class ChangeUserInfo(AggregateID<User> userID, UserInfo userInfo) : UserCommand(userID)
{
    public override void Execute() => this.Entry.Info = userInfo;
}

public class SetUserRoles(AggregateID<User> userID, AggregateID<Role>[] roleIDs) : UserCommand(userID)
{
    public override void Execute() => this.Entry.RoleIDs = roleIDs;
}

public class DisableUser(AggregateID<User> userID) : UserCommand(userID)
{
    public override void Execute() => this.Entry.IsDisabled = true;
}

public class EnableUser(AggregateID<User> userID) : UserCommand(userID)
{
    public override void Execute() => this.Entry.IsDisabled = false;
}

public class RemoveUser(AggregateID<User> userID, string reason) : UserCommand(userID)
{
    public override void Execute() => this.Entry.IsRemoved = true;
}

public class UnRemoveUser(AggregateID<User> userID) : UserCommand(userID)
{
    public override void Execute() => this.Entry.IsRemoved = false;
}

public class LoginUser(AggregateID<User> userID, string? password, string machineID, string sessionHash, string? ip, bool stayLoggedIn, bool altPasswordOK)
    : UserCommand(userID)
{
    public override void Execute()
    {
        var user = Users[this.ID];
        // Every failure, including the system user, gives one message. altPasswordOK skips only
        // the password comparison, not the other checks.
        if (user == null || user.UserID == Users.SystemUserID || user.IsDisabled || user.IsRemoved || !(altPasswordOK || user.IsPassword(password)))
            throw new InvalidOperationException("Wrong user name or password.");
        if (stayLoggedIn)
            Users.KeptLoggedIn[machineID] = this.ID;
    }
}

public class LogoutUser(AggregateID<User> userID, string machineID, string sessionHash) : UserCommand(userID)
{
    public override void Execute()
    {
        // The saved entry is removed only when it belongs to this user, so another user's saved
        // login on the machine survives.
        if (Users[machineID] == this.ID)
            Users.KeptLoggedIn.Remove(machineID);
    }
}
