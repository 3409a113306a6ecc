/*
 * A permission is a named object whose string form is its name; AllPermissions collects every
 * public static field of a type holding one.
 */
namespace ALBELOR.ContextComponents.UserManagement.BC;

using System.Reflection;

public abstract class BasePermission(string name)
{
    public override string ToString() => name;

    public static IEnumerable<BasePermission> AllPermissions<TPermission>()
        => typeof(TPermission).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => f.GetValue(null)).OfType<BasePermission>();
}
