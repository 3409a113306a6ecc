/*
 * Role commands validate their input and then change entries in the shared RoleProjection
 * instance. Entry throws for an unknown ID, so every command except OpenRole needs the role to
 * exist already.
 */
namespace ALBELOR.ContextComponents.UserManagement.BC.Role.Command;

using ALBELOR.ES;
using static ALBELOR.ContextComponents.UserManagement.BC.Role.RoleProjection;

public abstract class RoleCommand(AggregateID<Role> roleID) : AggregateCommand<Role>(roleID)
{
    protected static RoleProjection Roles => Projection<RoleProjection>.Instance;
    protected RoleEntry Entry => Roles[this.ID] ?? throw new InvalidOperationException("There is no such role.");

    /// <summary>
    /// Rejects null, empty or whitespace-only names and returns any other name unchanged.
    /// </summary>
    protected static string CheckName(string? name)
        => string.IsNullOrWhiteSpace(name) ? throw new InvalidOperationException("A role name is required.") : name;
}

public class OpenRole(AggregateID<Role> roleID, string? name, BasePermission[] permissions) : RoleCommand(roleID)
{
    public override void Execute() => Roles.Add(new RoleEntry(this.ID, CheckName(name), permissions));
}

public class ChangeRole(AggregateID<Role> roleID, string? name, BasePermission[] permissions) : RoleCommand(roleID)
{
    /// <summary>
    /// Entry is read and the name is checked before anything is assigned, so a blank name throws
    /// and leaves both name and permissions as they were.
    /// </summary>
    public override void Execute() => (this.Entry.Name, this.Entry.Permissions) = (CheckName(name), permissions);
}

public class DisableRole(AggregateID<Role> roleID) : RoleCommand(roleID)
{
    public override void Execute() => this.Entry.IsDisabled = true;
}

public class EnableRole(AggregateID<Role> roleID) : RoleCommand(roleID)
{
    public override void Execute() => this.Entry.IsDisabled = false;
}

public class CloseRole(AggregateID<Role> roleID, string reason) : RoleCommand(roleID)
{
    public override void Execute() => this.Entry.IsClosed = true;
}
