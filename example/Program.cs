/*
 * Runs a console loop that prints a view, reads a command and acts on the node in that printed
 * view whose caption matches. The view is the login controller's output or, when that is null, the
 * logout control plus the current screen. Start clears the static current user and builds a new
 * login controller, and "reload" calls it again. Any exception from a command is printed and the
 * loop goes on.
 */
using ALBELOR.ContextComponents.UserManagement.BC;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using ALBELOR.ContextComponents.UserManagement.UI.Controllers;
using ALBELOR.MUI.Controller;
using ALBELOR.UI.Manager;
using ALBELOR.UI.React;

var machineID = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "this-machine";
// Split keeps everything after the first '=', so "--alt-password=a=b" gives "a=b".
var altPassword = args.FirstOrDefault(a => a.StartsWith("--alt-password="))?.Split('=', 2)[1];

LoginController<object> Start()
{
    UserProjection.CurrentUser = null;
    return new(new Session<object>(machineID), () => Console.WriteLine("Logged out."), args.Contains("--debug-admin"),
               altPassword == null ? null : p => p == altPassword);
}

var login = Start();
IController screen = new UserController();
while (true)
{
    var view = login.Render() ?? DOM.Div(login.RenderLogout(), screen.Render().Content);
    Console.WriteLine(view);
    Console.Write("> ");
    var line = Console.ReadLine()?.Trim();
    if (line is null or "quit")
        break;
    var verb = line.Split(' ', 2)[0];
    var caption = line[verb.Length..].Trim();
    VNode Find(string caption) => view.Find(caption) ?? throw new InvalidOperationException($"Nothing here is captioned '{caption}'.");
    try
    {
        switch (verb)
        {
            case "users": screen = new UserController(); break;
            case "roles": screen = new RoleController<Permission>(); break;
            case "reload": login = Start(); break;
            // "type Name=Ann" gives verb "type", field "Name", text "Ann". Without '=' the pattern
            // fails and the help text is shown.
            case "type" when caption.Split('=', 2) is [var field, var text]: Find(field).Type(text); break;
            case "click": Find(caption).Click(); break;
            case "enter": Find(caption).Press(13); break;
            default: Console.WriteLine("Try: type CAPTION=TEXT, click CAPTION, enter CAPTION, users, roles, reload or quit."); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine(e.Message);
    }
}

class Permission(string name) : BasePermission(name)
{
    /// <summary>
    /// These public static fields are what BasePermission.AllPermissions&lt;Permission&gt;() finds
    /// by reflection.
    /// </summary>
    public static readonly Permission ManageUsers = new("ManageUsers"), ManageRoles = new("ManageRoles"), ViewReports = new("ViewReports");
}
