/*
 * Provides an editable list of roles from RoleProjection, where each role is edited through a
 * UIRole form. The form has a name field and one checkbox for each permission of TPermission.
 * EditListComponent drives the list and calls Apply to build OpenRole or ChangeRole. It also sends
 * disable, enable and close commands through the parameters set in EditListArgs.
 */
namespace ALBELOR.ContextComponents.UserManagement.UI.Controllers;

using ALBELOR.ContextComponents.UserManagement.BC;
using ALBELOR.ContextComponents.UserManagement.BC.Role;
using ALBELOR.ContextComponents.UserManagement.BC.Role.Command;
using ALBELOR.MQ;
using ALBELOR.MUI;
using ALBELOR.MUI.Components;
using ALBELOR.MUI.Controller;
using ALBELOR.MUI.Form;
using ALBELOR.ES;
using static ALBELOR.ContextComponents.UserManagement.BC.Role.RoleProjection;

public class RoleController<TPermission> : IController where TPermission : BasePermission
{
    private class UIRole : Form<RoleEntry>
    {
        private readonly EditField<String> Name;
        private readonly FormList<PermissionForm> Permissions;

        /// <summary>
        /// A blank entry with a default RoleID, which makes Apply open a new role.
        /// </summary>
        public UIRole() : this(new RoleEntry(default, null, []))
        {
            
        }

        public UIRole(RoleEntry item) : base(item)
        {
            // Empty or whitespace names put the field in an error state.
            this.Name = new EditField<String>(() => this.Entry.Name, s => s, s => String.IsNullOrWhiteSpace(s) ? ErroneousState.True : ErroneousState.False);

            // One checkbox form per known permission, pre-checked when the entry already holds it;
            // registered as child forms of this form.
            this.Permissions = new(() => AllPermissions.Select(p => new PermissionForm(p, this.Entry.HasPermission(p))));
            this.RegisterForms(this.Permissions);
        }

        public ALBELOR.UI.React.VNode Render()
        {
            return DOM.Div(
                BasicStyles.Section,
                this.Name.Render(T.Name),
                ALBELOR.UI.React.DOM.Fragment(this.Permissions.Select(p => p.HasPermission.Render(p.Permission.ToString())))
            );
        }

        public ICommand Apply()
        {
            // Only checked permissions are sent, so unchecking one removes it from the role.
            var perms = this.Permissions.Where(p => p.HasPermission.Value).Select(p => p.Permission).ToArray();
            // A default RoleID marks an unsaved role, so a new ID is created and OpenRole is sent;
            // otherwise the existing role is changed.
            if (this.Entry.RoleID == default)
                return new OpenRole(AggregateID<Role>.Create(), this.Name.Value, perms);
            return new ChangeRole(this.Entry.RoleID, this.Name.Value, perms);
        }

        private class PermissionForm : Form
        {
            public BasePermission Permission { get; }

            public BoolEditField HasPermission { get; }

            public PermissionForm(BasePermission permission, bool hasPermission) : base(false)
            {
                this.Permission = permission;
                // Initial value is captured from the entry when the form list is built.
                this.HasPermission = new BoolEditField(() => hasPermission, null);
            }
        }
    }

    private static IEnumerable<RoleEntry> Roles => Projection<RoleProjection>.Instance.Filter(null, false, false);

    public ControllerView Render()
    {
        return new ControllerView(
            DOM.Div(
                EditListComponent<RoleEntry, UIRole, AggregateID<Role>>.Use(this.EditListArgs)
            )
        );
    }
    private readonly EditListComponent<RoleEntry, UIRole, AggregateID<Role>>.Args EditListArgs = new(
        totalCountFunction: () => Roles.Count(),
        listFunction: () => Roles,
        renderPanel: args => args.Form?.Render(),
        captionFunction: r => [r.Name],
        applyCommand: form => form.Apply(),
        disableParams: new(uiRole => uiRole.Entry.IsDisabled, uiRole => new DisableRole(uiRole.Entry.RoleID), uiRole => new EnableRole(uiRole.Entry.RoleID)),
        deleteParams: new(e => e.IsClosed, (form, reason) => new CloseRole(form.Entry.RoleID, reason), null),
        createParams: new(createForm: () => new UIRole()),
        createForm: r => new UIRole(r),
        columns: [
            new TableComponent<RoleEntry>.TextColumn(T.Title, r => r.Name, 15),
            new TableComponent<RoleEntry>.CheckboxColumn(T.Enabled, entry => !entry.IsDisabled, 10)
        ]
    );

    /// <summary>
    /// Static in a generic class, so the permission list is computed once for each TPermission.
    /// </summary>
    private static IEnumerable<BasePermission> AllPermissions = BasePermission.AllPermissions<TPermission>();
}
