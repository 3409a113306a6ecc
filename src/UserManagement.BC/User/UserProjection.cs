/*
 * Keeps users in a list that starts with a "system" user, which has no password or roles and is
 * refused at login. KeptLoggedIn maps a machine ID to the user remembered there. Name lookups
 * ignore case and skip removed users, so a removed user's name can be registered again.
 * CurrentUser is static and shared by every instance.
 */
namespace ALBELOR.ContextComponents.UserManagement.BC.User;

using System.Security.Cryptography;
using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ES;
using static ALBELOR.ContextComponents.UserManagement.BC.Role.RoleProjection;

public class UserProjection
{
    private readonly List<UserEntry> Users = [];
    internal readonly Dictionary<string, AggregateID<User>> KeptLoggedIn = [];
    internal readonly AggregateID<User> SystemUserID = AggregateID<User>.Create();

    public UserProjection() => this.Add(new UserEntry(this.SystemUserID, "system", null, null, null));

    public static UserEntry? CurrentUser { get; set; }

    public int Count => this.Users.Count;
    public IEnumerable<UserEntry> AllUsers => this.Users;
    public IEnumerable<UserEntry> OpenUsers => this.Users.Where(u => !u.IsRemoved);

    public UserEntry? this[AggregateID<User> userID] => this.Users.FirstOrDefault(u => u.UserID == userID);

    /// <summary>
    /// An unknown machine ID gives the default ID rather than throwing.
    /// </summary>
    public AggregateID<User> this[string machineID] => this.KeptLoggedIn.GetValueOrDefault(machineID);

    public IEnumerable<UserEntry> GetUsersByLoginName(string? name)
        => this.OpenUsers.Where(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));

    internal void Add(UserEntry user) => this.Users.Add(user);

    internal void CheckName(string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new InvalidOperationException("A user name is required.");
        // Because the lookup ignores case, "ann" is rejected when an open user "ANN" exists.
        if (this.GetUsersByLoginName(name).Any())
            throw new InvalidOperationException($"The user name '{name}' is taken.");
    }

    public class UserEntry(AggregateID<User> userID, string? name, UserInfo? info, AggregateID<Role>[]? roleIDs, object? customUserInfo)
    {
        /// <summary>
        /// Each entry gets its own random 16-byte salt, so equal passwords give different hashes.
        /// </summary>
        private readonly byte[] Salt = RandomNumberGenerator.GetBytes(16);
        private byte[]? PasswordHash;

        public AggregateID<User> UserID => userID;
        public string? Name => name;
        public UserInfo? Info { get; internal set; } = info;
        public AggregateID<Role>[]? RoleIDs { get; internal set; } = roleIDs;
        public bool IsDisabled { get; internal set; }
        public bool IsRemoved { get; internal set; }

        public bool HasRole(RoleEntry role) => this.RoleIDs?.Contains(role.RoleID) == true;

        /// <summary>
        /// Null clears the hash, and after that IsPassword rejects every password.
        /// </summary>
        internal void SetPassword(string? password) => this.PasswordHash = password == null ? null : this.Hash(password);

        internal bool IsPassword(string? password)
            => this.PasswordHash != null && password != null && CryptographicOperations.FixedTimeEquals(this.PasswordHash, this.Hash(password));

        /// <summary>
        /// PBKDF2 with SHA-256 and 100,000 iterations yields 32 bytes. IsPassword compares these in
        /// fixed time.
        /// </summary>
        private byte[] Hash(string password) => Rfc2898DeriveBytes.Pbkdf2(password, this.Salt, 100_000, HashAlgorithmName.SHA256, 32);
    }

    /// <summary>
    /// Uses the default user ID and the Admin role. Its password is never set, so IsPassword is
    /// always false for it.
    /// </summary>
    public class DebugAdminEntry() : UserEntry(default, "DebugAdmin", null, [Role.AdminRoleID], null);
}
