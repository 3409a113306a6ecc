// Stand-in for the ALBELOR framework (not served by any registry): forms and their edit fields.
namespace ALBELOR.MUI.Form;

using System.Collections;
using System.Reflection;
using ALBELOR.UI.React;
using DOM = ALBELOR.MUI.DOM;

public class ErroneousState(bool erroneous, string? error = null)
{
    public static readonly ErroneousState False = new(false), True = new(true);

    public bool IsErroneous => erroneous;
    public string? Error => error;
}

public interface IFormPart
{
    bool HasChanged { get; }
    bool IsErroneous { get; }
}

public class Form(bool editMode = false) : IFormPart
{
    private readonly List<IFormPart> Forms = [];

    private IEnumerable<IFormPart> Parts => this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .Select(f => f.GetValue(this)).OfType<IFormPart>().Where(p => p is not (Form or IEnumerable<Form>)).Concat(this.Forms);

    public bool HasChanged => this.Parts.Any(p => p.HasChanged);
    public bool IsErroneous => this.Parts.Any(p => p.IsErroneous);

    public void RegisterForms(params IFormPart[] forms) => this.Forms.AddRange(forms);
}

public class Form<T>(T item, bool editMode = false, bool canDelete = false) : Form(editMode)
{
    public T Entry => item;
}

public class EditField<T>(Func<T> valueFunction, Func<string, T> stringToDataFunction, Func<T, ErroneousState>? checkFunction = null) : IFormPart
{
    private bool Changed;
    private T NewValue = default!;

    public T Value
    {
        get => this.Changed ? this.NewValue : valueFunction();
        set => (this.Changed, this.NewValue) = (true, value);
    }

    public bool HasChanged => this.Changed && !Equals(this.NewValue, valueFunction());
    public ErroneousState State => checkFunction?.Invoke(this.Value) ?? ErroneousState.False;
    public bool IsErroneous => this.State.IsErroneous;

    protected string? ErrorText => this.IsErroneous ? this.State.Error ?? "" : null;

    public virtual VNode Render(string caption) => DOM.InputField(caption, this.Value?.ToString(), s => this.Value = stringToDataFunction(s), this.ErrorText);

    public VNode RenderWithOldValue(string caption)
        => this.HasChanged ? DOM.Div(this.Render(caption), DOM.Text($"(was: {valueFunction()})")) : this.Render(caption);
}

public class BoolEditField(Func<bool> valueFunction, Func<bool, ErroneousState>? checkFunction = null) : EditField<bool>(valueFunction, bool.Parse, checkFunction)
{
    public override VNode Render(string caption) => DOM.CheckBox(caption, () => this.Value, b => this.Value = b);
}

public class PasswordEditField(Func<string?> valueFunction, Func<string?, ErroneousState>? checkFunction) : EditField<string?>(valueFunction, s => s, checkFunction)
{
    public override VNode Render(string caption) => DOM.InputField(caption, new string('*', this.Value?.Length ?? 0), s => this.Value = s, this.ErrorText);
}

public class FormList<T>(Func<IEnumerable<T>> listFunction) : IEnumerable<T>, IFormPart where T : Form
{
    private readonly List<T> Forms = [.. listFunction()];

    public bool HasChanged => this.Any(f => f.HasChanged);
    public bool IsErroneous => this.Any(f => f.IsErroneous);

    public IEnumerator<T> GetEnumerator() => this.Forms.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
}
