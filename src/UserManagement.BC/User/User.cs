/*
 * User only gives aggregate IDs a type; UserInfo holds optional contact details that cannot be
 * changed after construction.
 */
namespace ALBELOR.ContextComponents.UserManagement.BC.User;

public class User;

public class UserInfo(string? firstName, string? lastName, string? email, string? phoneNumber, string? company)
{
    public string? FirstName => firstName;
    public string? LastName => lastName;
    public string? Email => email;
    public string? PhoneNumber => phoneNumber;
    public string? Company => company;
}
