// Stand-in for the ALBELOR framework (not served by any registry): the table and the edit list, drawn as text.
namespace ALBELOR.MUI.Components;

using ALBELOR.MQ;
using ALBELOR.MUI.Form;
using ALBELOR.UI.React;
using DOM = ALBELOR.MUI.DOM;

public static class TableComponent<T>
{
    public abstract class BaseColumn(string text)
    {
        public string Text => text;

        public abstract string Cell(T entry);
    }

    public class TextColumn(string text, Func<T, string?> valueFunction, int cellWidthPx = 0) : BaseColumn(text)
    {
        public override string Cell(T entry) => valueFunction(entry) ?? "";
    }

    public class CheckboxColumn(string text, Func<T, bool> valueFunction, int cellWidthPx = 0) : BaseColumn(text)
    {
        public override string Cell(T entry) => valueFunction(entry) ? "[x]" : "[ ]";
    }
}

public static class EditListComponent<TEntry, TForm, TID> where TEntry : class where TForm : Form<TEntry>
{
    public class DisableParams(Func<TForm, bool> isDisabled, Func<TForm, ICommand> disableCommand, Func<TForm, ICommand> enableCommand)
    {
        internal bool IsDisabled(TForm form) => isDisabled(form);

        internal ICommand Toggle(TForm form) => isDisabled(form) ? enableCommand(form) : disableCommand(form);
    }

    public class DeleteParams(Func<TEntry, bool> isRemoved, Func<TForm, string, ICommand> removeCommand, Func<TForm, ICommand>? unRemoveCommand)
    {
        internal bool IsRemoved(TEntry entry) => isRemoved(entry);

        internal ICommand Remove(TForm form, string reason) => removeCommand(form, reason);

        internal bool CanRestore => unRemoveCommand != null;

        internal ICommand? Restore(TForm form) => unRemoveCommand?.Invoke(form);
    }

    public class CreateParams(Func<TForm> createForm, bool canCreate = true, Func<ICommand, TID>? aggregateID = null, Func<TID, TEntry?>? entryFunction = null)
    {
        internal bool CanCreate => canCreate;

        internal TForm CreateForm() => createForm();

        internal TEntry? Created(ICommand command)
            => aggregateID == null || entryFunction == null ? null : entryFunction(aggregateID(command is BatchCommand batch ? batch.First! : command));
    }

    public class Args(Func<int> totalCountFunction, Func<IEnumerable<TEntry>> listFunction, Func<Args, VNode?> renderPanel,
                      Func<TEntry, string[]> captionFunction, Func<TForm, ICommand> applyCommand, DisableParams disableParams,
                      DeleteParams deleteParams, CreateParams createParams, Func<TEntry, TForm> createForm, TableComponent<TEntry>.BaseColumn[] columns)
    {
        private TEntry? Selected;
        private string? Error;
        private string Reason = "";

        public Func<TEntry, string>? AdditionalCaption { get; set; }
        public TForm? Form { get; private set; }

        private void Open(TEntry? entry)
            => (this.Selected, this.Form, this.Reason, this.Error) = (entry, entry == null ? createParams.CreateForm() : createForm(entry), "", null);

        private VNode Button(string text, Func<TForm, ICommand?> command)
            => DOM.Button(text, DOM.ButtonType.Primary, () => command(this.Form!) is { } c ? new CommandAction(c, e => this.Error = e.Message, () => this.Done(c)) : null, true, DOM.Size.Small);

        private void Done(ICommand command)
        {
            var entry = this.Selected ?? createParams.Created(command);
            (this.Selected, this.Form) = (null, null);
            if (entry != null && listFunction().Contains(entry))
                this.Open(entry);
        }

        private VNode Row(TEntry entry)
            => new(string.Join(" | ", columns.Select(c => c.Cell(entry))) + (disableParams.IsDisabled(createForm(entry)) ? " (disabled)" : "") + (deleteParams.IsRemoved(entry) ? " (removed)" : ""))
            {
                Caption = string.Join(" ", captionFunction(entry)),
                OnClick = () => this.Open(entry)
            };

        private IEnumerable<VNode?> Buttons(TEntry entry)
            => deleteParams.IsRemoved(entry)
                ? [deleteParams.CanRestore ? this.Button("Restore", deleteParams.Restore) : null]
                : [this.Button(disableParams.IsDisabled(this.Form!) ? "Enable" : "Disable", disableParams.Toggle),
                   DOM.InputField("Reason", this.Reason, s => this.Reason = s),
                   this.Button("Remove", f => deleteParams.Remove(f, this.Reason))];

        internal VNode Render()
            => DOM.Div(DOM.Text($"Total: {totalCountFunction()}"),
                       DOM.Text(string.Join(" | ", columns.Select(c => c.Text))),
                       DOM.Fragment(listFunction().Select(this.Row)),
                       createParams.CanCreate ? new VNode("[New]") { Caption = "New", OnClick = () => this.Open(null) } : null,
                       this.Error == null ? null : DOM.Text("! " + this.Error),
                       this.Form == null ? null : new VNode(this.Selected == null ? "New" : this.AdditionalCaption?.Invoke(this.Selected),
                           [renderPanel(this), this.Button("Apply", f => f.HasChanged && !f.IsErroneous ? applyCommand(f) : null), .. this.Selected == null ? [] : this.Buttons(this.Selected)]));
    }

    public static VNode Use(Args args) => args.Render();
}
