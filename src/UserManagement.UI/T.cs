namespace ALBELOR.ContextComponents.UserManagement.UI;

public static class T
{
    public const string Name = "Name";
    public const string Password = "Password";
    public const string Roles = "Roles";
    public const string MissingUsername = "A username is required.";
    public const string UsernameTaken = "This username is taken.";
    public const string FirstName = "First name";
    public const string LastName = "Last name";
    public const string Email = "Email";
    public const string PhoneNumber = "Phone";
    public const string Company = "Company";
    public const string Enabled = "Enabled";
    public const string Title = "Title";
    public const string Username = "Username";
    public const string NoUserFoundCreateNew = "No user found: create the first one";
    public const string RepeatPassword = "Repeat password";
    public const string Submit = "Submit";
    public const string LoginNoun = "Login";
    public const string StayLoggedIn = "Stay logged in";
    public const string LoginVerb = "Log in";
    public const string Logout = "Log out";
    public const string PasswordCreationMismatch = "The passwords don't match.";
    public const string LoginFailed = "Wrong username or password.";
}
