/*
 * Holds the fixed English strings for user management screens as constants. Because they are
 * const, assemblies that use them compile the values in.
 */
namespace ALBELOR.ContextComponents.UserManagement.UI;

public static class T
{
    /// <summary>
    /// Noun and verb forms are kept apart, as with "Login" and "Log in".
    /// </summary>
    public const string Name = "Name",
        Password = "Password",
        Roles = "Roles",
        MissingUsername = "A username is required.",
        UsernameTaken = "This username is taken.",
        FirstName = "First name",
        LastName = "Last name",
        Email = "Email",
        PhoneNumber = "Phone",
        Company = "Company",
        Enabled = "Enabled",
        Title = "Title",
        Username = "Username",
        NoUserFoundCreateNew = "No user found: create the first one",
        RepeatPassword = "Repeat password",
        Submit = "Submit",
        LoginNoun = "Login",
        StayLoggedIn = "Stay logged in",
        LoginVerb = "Log in",
        Logout = "Log out",
        PasswordCreationMismatch = "The passwords don't match.",
        LoginFailed = "Wrong username or password.";
}
