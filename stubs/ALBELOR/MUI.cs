// Stand-in for the ALBELOR framework (not served by any registry): the material UI widgets, drawn as text.
namespace ALBELOR.MUI;

using ALBELOR.MQ;
using ALBELOR.UI.Manager;
using ALBELOR.UI.React;

public abstract class DOM : ALBELOR.UI.React.DOM
{
    public enum ButtonType { Primary }

    public enum Size { Small }

    public static VNode InputField(string caption, string? value, Action<string> onChange, string? errorText = null)
        => new($"{caption}: [{value}]", errorText == null ? null : [Text("! " + errorText)]) { Caption = caption, OnChange = onChange };

    public static VNode? Modal(bool open, string head, Func<VNode?> body, VNode[] buttons)
        => open ? new VNode($"== {head} ==", [body(), .. buttons]) : null;

    public static VNode Button(string text, ButtonType type, Func<CommandAction?> onClick, bool enabled, Size size)
        => new($"[{text}]") { Caption = text, OnClick = enabled ? () => onClick()?.Run() : null };

    public static VNode CheckBox(string caption, Func<bool> value, Action<bool> onChange)
        => new($"[{(value() ? "x" : " ")}] {caption}") { Caption = caption, OnClick = () => onChange(!value()) };

    public static VNode Row(params VNode?[] nodes) => new(null, nodes);
}

public static class Styles
{
    public static readonly Style InputGroup = new("input-group"), FormGroup = new("form-group");
}

public static class BasicStyles
{
    public static readonly Style Section = new("section");
}

public static class Extensions
{
    public static VNode WithKeyStuff(this VNode node, JSFunc filter, Action<KeyInfo>? onKey)
    {
        node.KeyFilter = filter;
        node.OnKey = onKey;
        return node;
    }

    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T>? items) => items ?? [];
}
