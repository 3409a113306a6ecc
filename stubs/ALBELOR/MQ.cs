// Stand-in for the ALBELOR framework (not served by any registry): commands run at once, in this process.
namespace ALBELOR.MQ;

public interface ICommand
{
    void Execute();
}

public class BatchCommand(params ICommand?[] commands) : ICommand
{
    public ICommand? First => commands.FirstOrDefault(c => c != null);

    public void Execute()
    {
        foreach (var command in commands)
            command?.Execute();
    }
}

public class CommandAction(ICommand command, Action<Exception>? onError = null, Action? onDone = null)
{
    public void Run()
    {
        try
        {
            command.Execute();
        }
        catch (Exception e) when (onError != null)
        {
            onError(e);
            return;
        }
        onDone?.Invoke();
    }
}
