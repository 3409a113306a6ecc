// Stand-in for the ALBELOR framework (not served by any registry): aggregates, commands and projections, in memory.
namespace ALBELOR.ES;

using ALBELOR.MQ;

public readonly record struct AggregateID<T>(Guid Value)
{
    public static AggregateID<T> Create() => new(Guid.NewGuid());
}

public abstract class AggregateCommand<T>(AggregateID<T> id) : ICommand
{
    public AggregateID<T> ID => id;

    public abstract void Execute();
}

public static class Projection<T> where T : new()
{
    public static T Instance { get; set; } = new();
}
