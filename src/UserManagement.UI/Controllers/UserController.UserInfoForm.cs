/*
 * Holds a user's five contact fields, each initialised from the entry's Info and shown in rows of
 * two. GetUserInfo packs the current field values into a UserInfo, which UserForm uses both for
 * RegisterUser and, through Apply, for ChangeUserInfo.
 */
using ALBELOR.ContextComponents.UserManagement.BC.User.Command;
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
    private class UserInfoForm : Form<UserEntry>
    {
      private readonly EditField<string> FirstName;
      private readonly EditField<string> LastName;
      private readonly EditField<string> Email;
      private readonly EditField<string> Telephone;
      private readonly EditField<string> Company;

      public UserInfoForm(UserEntry user) : base(user, editMode: false, canDelete: false)
      {
        // The null-conditional reads make a user with no Info start with all five fields null.
        FirstName = new EditField<string>(valueFunction: () => Entry.Info?.FirstName,
                                          stringToDataFunction: s => s);

        LastName = new EditField<string>(valueFunction: () => Entry.Info?.LastName,
                                          stringToDataFunction: s => s);

        Email = new EditField<string>(valueFunction: () => Entry.Info?.Email,
                                          stringToDataFunction: s => s);

        Telephone = new EditField<string>(valueFunction: () => Entry.Info?.PhoneNumber,
                                          stringToDataFunction: s => s);

        Company = new EditField<string>(valueFunction: () => Entry.Info?.Company,
                                          stringToDataFunction: s => s);
      }

      public VNode Render()
      {
        // The first four fields render with RenderWithOldValue; Company uses plain Render.
        return DOM.Fragment(DOM.Row(FirstName.RenderWithOldValue(caption: T.FirstName), LastName.RenderWithOldValue(caption: T.LastName)),
                            DOM.Row(Email.RenderWithOldValue(caption: T.Email), Telephone.RenderWithOldValue(caption: T.PhoneNumber)),
                            DOM.Row(Company.Render(caption: T.Company)));
      }

      /// <summary>
      /// Takes every field's current value, changed or not, so a ChangeUserInfo built from it
      /// carries all five values even when only one was edited.
      /// </summary>
      public UserInfo GetUserInfo() => new UserInfo(firstName: FirstName.Value,
                                                    lastName: LastName.Value,
                                                    email: Email.Value,
                                                    phoneNumber: Telephone.Value,
                                                    company: Company.Value);

      /// <summary>
      /// The id comes from the caller because, for a new user, UserForm creates it only inside its
      /// own Apply.
      /// </summary>
      public ICommand Apply(AggregateID<User> userID)
      {
        return new ChangeUserInfo(userID, GetUserInfo());
      }
    }
  }
}
