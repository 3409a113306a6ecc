// Stand-in for the ALBELOR framework (not served by any registry): the session of one browser tab, as the host would hand it in.
namespace ALBELOR.UI.Manager;

using System.Text.RegularExpressions;
using ALBELOR.MQ;
using ALBELOR.UI.React;

public record ClientEnvironment(string MachineId);

public record Request(string? RealIP, string? RemoteIP);

public record StartupInfo(Request? Request);

public interface ISessionInfo
{
    ClientEnvironment ClientEnvironment { get; }
    string Hash { get; }
    StartupInfo? StartupInfo { get; }
}

public class Session<TSession>(string machineId, StartupInfo? startupInfo = null) : ISessionInfo where TSession : class
{
    public ClientEnvironment ClientEnvironment { get; } = new(machineId);
    public string Hash { get; } = Guid.NewGuid().ToString("N");
    public StartupInfo? StartupInfo => startupInfo;

    public void ExecHandlerFunc(Func<KeyInfo, CommandAction?> handler, int key) => handler(new KeyInfo(key))?.Run();
}

public record KeyInfo(int Key);

public record JSFunc(string Script)
{
    public bool Accepts(int keyCode) => Regex.IsMatch(this.Script, $@"keyCode\s*==\s*{keyCode}\b");
}

public static class UIContext
{
    public static VNode? Focus { get; private set; }

    public static void SetFocusTo(VNode? node) => Focus = node;
}
