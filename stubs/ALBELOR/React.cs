// Stand-in for the ALBELOR framework (not served by any registry): the rendered tree, and the host's part as text.
namespace ALBELOR.UI.React;

using ALBELOR.UI.Manager;

public class VNode(string? text, IEnumerable<VNode?>? children = null)
{
    public string? Caption { get; init; }
    public Action<string>? OnChange { get; init; }
    public Action? OnClick { get; init; }
    public JSFunc? KeyFilter { get; set; }
    public Action<KeyInfo>? OnKey { get; set; }
    public IReadOnlyList<VNode> Children { get; } = [.. (children ?? []).OfType<VNode>()];

    public VNode? Find(string caption)
        => this.Caption == caption ? this : this.Children.Select(c => c.Find(caption)).FirstOrDefault(n => n != null);

    public void Type(string text) => (this.OnChange ?? throw new InvalidOperationException($"'{this.Caption}' takes no text."))(text);

    public void Click() => (this.OnClick ?? throw new InvalidOperationException($"'{this.Caption}' can't be clicked."))();

    public void Press(int keyCode)
    {
        if (this.KeyFilter?.Accepts(keyCode) == true)
            this.OnKey?.Invoke(new KeyInfo(keyCode));
    }

    public override string ToString() => string.Join(Environment.NewLine, this.Lines(""));

    private IEnumerable<string> Lines(string indent)
        => text == null ? this.Children.SelectMany(c => c.Lines(indent)) : [indent + text, .. this.Children.SelectMany(c => c.Lines(indent + "  "))];
}

public record Style(string Name)
{
    public static Style operator &(Style a, Style b) => new(a.Name + " " + b.Name);
}

public abstract class DOM
{
    public static VNode Div(Style style, params VNode?[] nodes) => new(null, nodes);

    public static VNode Div(params VNode?[] nodes) => new(null, nodes);

    public static VNode Fragment(params IEnumerable<VNode?> nodes) => new(null, nodes);

    public static VNode Text(string text) => new(text);
}
