/*
 * Keeps roles in memory. The list starts with one "Admin" role that has no permissions. Its ID is
 * created once in a static field, so it changes on every run. Lookups by ID are linear scans and
 * return null when nothing matches.
 */
namespace ALBELOR.ContextComponents.UserManagement.BC.Role;

using System.Collections;
using ALBELOR.ES;

public class Role
{
    public static readonly AggregateID<Role> AdminRoleID = AggregateID<Role>.Create();
}

public class RoleProjection : IEnumerable<RoleProjection.RoleEntry>
{
    private readonly List<RoleEntry> Roles = [new(Role.AdminRoleID, "Admin", [])];

    public RoleEntry? this[AggregateID<Role> roleID] => this.Roles.FirstOrDefault(r => r.RoleID == roleID);

    public IEnumerable<RoleEntry> EnabledRoles => this.Filter(null, true, false);

    /// <summary>
    /// Closed roles are hidden unless withClosed is set, and disabled roles are hidden when
    /// onlyEnabled is set. Non-null text must appear in the name, ignoring case. For example,
    /// Filter("adm", true, false) returns Admin until it is disabled or closed.
    /// </summary>
    public IEnumerable<RoleEntry> Filter(string? text, bool onlyEnabled, bool withClosed)
        => this.Roles.Where(r => (withClosed || !r.IsClosed) && !(onlyEnabled && r.IsDisabled)
                                 && (text == null || r.Name?.Contains(text, StringComparison.OrdinalIgnoreCase) == true));

    /// <summary>
    /// Enumeration yields every role that is not closed, disabled ones included.
    /// </summary>
    public IEnumerator<RoleEntry> GetEnumerator() => this.Filter(null, false, false).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

    internal void Add(RoleEntry role) => this.Roles.Add(role);

    public class RoleEntry(AggregateID<Role> roleID, string? name, BasePermission[] permissions)
    {
        public AggregateID<Role> RoleID => roleID;
        public string? Name { get; internal set; } = name;
        internal BasePermission[] Permissions { get; set; } = permissions;
        public bool IsDisabled { get; internal set; }
        public bool IsClosed { get; internal set; }

        /// <summary>
        /// Permissions is empty for the seeded Admin role, so this returns false for every
        /// permission on it.
        /// </summary>
        public bool HasPermission(BasePermission permission) => this.Permissions.Contains(permission);
    }
}
