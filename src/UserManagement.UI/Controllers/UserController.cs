/*
 * Sets up the user list screen: the constructor builds one argument set for EditListComponent, and
 * Render hands it to EditListComponent.Use on each call. The arguments connect the list and count
 * to UserProjection and open a UserForm for editing or creating. They turn form actions into
 * commands such as DisableUser, RemoveUser and the form's own BatchCommand, and they define the
 * table columns.
 */
using System;
using System.Linq;
using ALBELOR.ContextComponents.UserManagement.BC.User.Command;
using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.BC.User;
using static ALBELOR.ContextComponents.UserManagement.BC.User.UserProjection;
using ALBELOR.ES;
using ALBELOR.MQ;
using ALBELOR.MUI;
using ALBELOR.MUI.Components;
using ALBELOR.MUI.Controller;
using ALBELOR.MUI.Form;
using ALBELOR.UI.React;
using DOM = ALBELOR.MUI.DOM;


namespace ALBELOR.ContextComponents.UserManagement.UI.Controllers 
{
  public partial class UserController : IController
  {
    /// <summary>
    /// Every Render call shares this; its lambdas read the projections each time they run.
    /// </summary>
    private readonly EditListComponent<UserEntry, UserForm, AggregateID<User>>.Args EditListArgs;

    /// <summary>
    /// Columns passed here are appended after the name, enabled and role columns.
    /// </summary>
    public UserController(params TableComponent<UserEntry>.BaseColumn[] additionalColumns)
    {
      // The column list, including one checkbox column per role, is built from EnabledRoles as
      // they stand at construction, so a role enabled later gets no column in this controller. The
      // Enabled column shows the negation of IsDisabled. After a create, aggregateID extracts the
      // user id only from an AggregateCommand<User> and returns default otherwise, and
      // entryFunction looks that id up in UserProjection.
      EditListArgs = new EditListComponent<UserEntry, UserForm, AggregateID<User>>.Args(
        totalCountFunction: () => Projection<UserProjection>.Instance.Count,
        listFunction: () => Projection<UserProjection>.Instance.AllUsers,
        renderPanel: args => args.Form?.Render(showUserInfo: true),
        captionFunction: u => [u.Name],
        applyCommand: form => form.Apply(),
        disableParams: new EditListComponent<UserEntry, UserForm, AggregateID<User>>.DisableParams(isDisabled: form => form.Entry.IsDisabled,
                                                                                                  disableCommand: form => new DisableUser(form.Entry.UserID),
                                                                                                  enableCommand: form => new EnableUser(form.Entry.UserID)),
        deleteParams: new EditListComponent<UserEntry, UserForm, AggregateID<User>>.DeleteParams(isRemoved: entry => entry.IsRemoved,
                                                                                                  removeCommand: (u, reason) => new RemoveUser(u.Entry.UserID, reason),
                                                                                                  unRemoveCommand: form => new UnRemoveUser(form.Entry.UserID)),
        createParams: new EditListComponent<UserEntry, UserForm, AggregateID<User>>.CreateParams(createForm: () => new UserForm(),
                                                                                                 true,
                                                                                                 aggregateID: c => c is AggregateCommand<User> command ? command.ID : default,
                                                                                                 entryFunction: id => Projection<UserProjection>.Instance[id]),
        createForm: u => new UserForm(u),
        columns: [new TableComponent<UserEntry>.TextColumn(text: T.Name, 
                                                           valueFunction: u => u.Name),
                  new TableComponent<UserEntry>.CheckboxColumn(text: T.Enabled,
                                                               valueFunction: entry => !entry.IsDisabled,
                                                               cellWidthPx: 5),
                  ..Projection<RoleProjection>.Instance.EnabledRoles.Select(role => new TableComponent<UserEntry>.CheckboxColumn(role.Name, u => u.HasRole(role), cellWidthPx: 5)),
                  ..additionalColumns])
      {
        AdditionalCaption = e => e.Name
      };
    }

    public ControllerView Render()
    {
      // Wraps the single edit list in a Div and leaves the other three ControllerView arguments
      // null.
      return new ControllerView(DOM.Div([EditListComponent<UserEntry, UserForm, AggregateID<User>>.Use(EditListArgs)]), null, null, null);
    }
  }
}
