/*
 * Edits one user, whether new or existing: a default UserID marks a new user. It binds a name
 * field, a password field, a nested UserInfoForm and one checkbox form per role, and registers the
 * nested forms with the base Form. Apply turns what changed into one BatchCommand of register or
 * password, info and role commands, all for the same user id.
 */
using System;
using System.Linq;
using ALBELOR.ContextComponents.UserManagement.BC.User.Command;
using static ALBELOR.ContextComponents.UserManagement.BC.Role.RoleProjection;
using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using static ALBELOR.ContextComponents.UserManagement.BC.User.UserProjection;
using ALBELOR.ES;
using ALBELOR.MQ;
using ALBELOR.MUI;
using ALBELOR.UI.React;
using DOM = ALBELOR.MUI.DOM;
using ALBELOR.MUI.Form;

namespace ALBELOR.ContextComponents.UserManagement.UI.Controllers 
{
  public partial class UserController
  {
    public class UserForm : Form<UserEntry>
    {
      /// <summary>
      /// An all-default entry has a default UserID, so Render shows the name field and Apply
      /// registers a new user.
      /// </summary>
      public UserForm() : this(new UserEntry(default, default, default, default, default))
      {
      }

      private class RoleForm : Form
      {
        public AggregateID<Role> RoleID { get; }
        public BoolEditField HasRole { get; }

        public RoleForm(AggregateID<Role> roleID, bool hasRole) : base(editMode: false)
        {
          RoleID = roleID;
          HasRole = new BoolEditField(() => hasRole);
        }
      }

      private readonly EditField<string> Name;
      private readonly EditField<string> Password;
      private readonly UserInfoForm UserInfoForm;
      private readonly FormList<RoleForm> Roles;

      

      public UserForm(UserEntry item) : base(item, editMode: false, canDelete: false)
      {
        Name = new EditField<string>(valueFunction: () => Entry.Name,
                                     stringToDataFunction: s => s,
                                     checkFunction: s => GetErroneousState(s));

        // The field starts empty, so the stored password is never shown; for an existing user
        // Apply sends a password only if the field changed.
        Password = new EditField<string>(valueFunction: () => null, stringToDataFunction: s => s);

        UserInfoForm = new UserInfoForm(item);

        // Builds one RoleForm per role in RoleProjection, checked when the entry's RoleIDs contain
        // it; EmptyIfNull lets an entry with no role list start with all boxes unchecked.
        Roles = new FormList<RoleForm>(() => Projection<RoleProjection>.Instance.Select(r => new RoleForm(r.RoleID, item.RoleIDs.EmptyIfNull().Contains(r.RoleID))));

        RegisterForms(UserInfoForm, Roles);
      }

      /// <summary>
      /// Blank names fail with MissingUsername; only a non-blank name reaches the duplicate check.
      /// </summary>
      private ErroneousState GetErroneousState(string s)
      {
        var nullOrWhiteSpace = NullOrWhiteSpace(s);

        if (nullOrWhiteSpace.IsErroneous)
          return nullOrWhiteSpace;

        return NameAlreadyTaken(s);
      }

      private ErroneousState NullOrWhiteSpace(string s)
      {
        if (!string.IsNullOrWhiteSpace(s))
          return ErroneousState.False;

        return new ErroneousState(erroneous: true, error: T.MissingUsername);
      }

      private ErroneousState NameAlreadyTaken(string s)
      {
        // Keeping the entry's own name in any casing is no clash, so renaming "anna" to "Anna"
        // passes; otherwise the check fails when an open user already has the field's name,
        // ignoring case.
        if (string.Equals(Entry.Name, s, StringComparison.OrdinalIgnoreCase))
          return ErroneousState.False;

        if (!Projection<UserProjection>.Instance.OpenUsers.Any(u => string.Equals(u.Name, Name.Value, StringComparison.OrdinalIgnoreCase)))
          return ErroneousState.False;

        return new ErroneousState(erroneous: true, error: T.UsernameTaken);
      }

      public VNode Render(bool showUserInfo)
      {
        // The name field shows only for new users. The admin role checkbox is listed only when the
        // current user holds the admin role, and each checkbox caption is looked up in the role
        // projection.
        return DOM.Div(BasicStyles.Section,
                       [Entry.UserID != default ? null : Name.Render(caption: T.Name),
                        Password.Render(caption: T.Password),
                        showUserInfo ? UserInfoForm.Render() : null,
                        DOM.Text(T.Roles),
                        DOM.Fragment(Roles.Where(r => r.RoleID != Role.AdminRoleID || UserProjection.CurrentUser?.RoleIDs?.Contains(Role.AdminRoleID) == true) //Lock Admin Role
                                          .Select(r => r.HasRole.Render(caption: Projection<RoleProjection>.Instance[r.RoleID]?.Name)))]);
      }

      public ICommand Apply()
      {
        var userID = Entry.UserID;

        ICommand addOrUpdateUser = null;

        // In the new-user branch userID is replaced by a fresh id inside the RegisterUser call, so
        // the info and role commands built below target the new user.
        if (userID == default)
        {
          addOrUpdateUser = new RegisterUser(userID = AggregateID<User>.Create(),
                                            userName: Name.Value,
                                            password: Password.Value,
                                            userInfo: UserInfoForm.GetUserInfo(),
                                            customUserInfo: null);
        }
        else if (Password.HasChanged)
        {
          addOrUpdateUser = new ChangeUserPassword(userID, Password.Value);
        }

        ICommand changeUserInfo = null;

        if (UserInfoForm.HasChanged)
        {
          changeUserInfo = UserInfoForm.Apply(userID);
        }

        ICommand changeUserRoles = null;

        // Once any box has changed, this sends the full checked set rather than a delta; Roles is
        // unfiltered, so the admin role's state is included even when its box is hidden.
        if (Roles.Any(r => r.HasRole.HasChanged))
        {
          changeUserRoles = new SetUserRoles(userID, Roles.Where(r => r.HasRole.Value).Select(r => r.RoleID).ToArray());
        }

        return new BatchCommand(addOrUpdateUser,
                                changeUserInfo,
                                changeUserRoles);
      }
    }
  }
}
